/// <summary>
/// Where a PK (a challenge to another player) was started from.
/// </summary>
public enum PKType
{
    FromRanking,
    FromFamily,
}
