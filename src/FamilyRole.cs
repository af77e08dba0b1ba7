/// <summary>
/// A member's rank in the clan, numbered as the server sends it.
/// </summary>
public enum FamilyRole
{
    Owner = 1,
    ViceOwner = 2,
    Member = 3,
}
