/// <summary>
/// A member's rank in the clan, numbered as the server sends it.
/// </summary>
public enum FamilyRole
{
    Leader = 1,
    ViceLeader = 2,
    Member = 3,
    // The same ranks under the profile page's names.
    Owner = Leader,
    ViceOwner = ViceLeader,
}
