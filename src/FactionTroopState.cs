/// <summary>
/// Where the player's faction battle troop is.
/// </summary>
public enum FactionTroopState
{
    Moving,
    AtSite,
}
