/// <summary>
/// Phase of the clan arena, numbered as the server sends it.
/// </summary>
public enum FamilyArenaState
{
    joining = 1,
}
