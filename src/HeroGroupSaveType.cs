/// <summary>
/// The kind of a hero preset; the numbers are the server's gtype.
/// </summary>
public enum HeroGroupSaveType
{
    ForInvade = 0,
    ForAttackCity = 1,
    ForBuilding = 2,
}
