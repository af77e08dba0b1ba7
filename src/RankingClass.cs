/// <summary>
/// The rankings, numbered as the server's rtype.
/// </summary>
public enum RankingClass
{
    Battle = 1,
    Building = 2,
    Hero = 3,
}
