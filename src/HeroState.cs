/// <summary>
/// Where a hero is posted; the numbers are those of the server's hero rows.
/// </summary>
public enum HeroState
{
    Free = 0,
    InBuilding = 1,
    InArmy = 2,
    AttackCityPrepared = 3,
    FamilyTeamIdle = 4,
}
