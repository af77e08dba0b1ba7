/// <summary>
/// The state of the battle being fought or replayed.
/// </summary>
public class BattleManager
{
    /// <summary>
    /// True when the player is the attacking side: the side whose result and losses the battle
    /// page shows as the player's.
    /// </summary>
    public static bool iAmAttacker;
}
