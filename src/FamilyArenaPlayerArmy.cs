/// <summary>
/// A clan member's arena troop and the slot it is placed in (0: none).
/// </summary>
public class FamilyArenaPlayerArmy
{
    public long fightingPower;
    public int headIcon;
    public int uid;
    public string playerName;
    public int pos;
}
