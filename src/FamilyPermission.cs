/// <summary>
/// What a clan member may do, depending on the rank.
/// </summary>
public enum FamilyPermission
{
    joinFamilyArena,
    kickMember,
    appoint,
}
