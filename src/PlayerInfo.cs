/// <summary>
/// Another player's profile (kept by a vassal).
/// </summary>
public class PlayerInfo
{
}
