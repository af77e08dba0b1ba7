/// <summary>
/// A sub-city of the player's city, as the sub-city list of the city details shows it.
/// </summary>
public class SubCity
{
    public string name;
    public int level;
    public int playerId;
    public int tbid;
}
