/// <summary>
/// The share texts fb_share_description_N: 0 is the city's share, 1 a hero's, 2 a team's.
/// </summary>
public enum eShareTextType
{
    TEAM = 2,
}
