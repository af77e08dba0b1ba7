/// <summary>
/// What the shop's helper lady comments on.
/// </summary>
public enum WordsType
{
    refresh,
    buy,
}
