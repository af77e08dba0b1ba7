using System.Collections.Generic;

/// <summary>
/// A band of robbers at the player's city (or a relic tile's enemy): its army, its leader and
/// what beating it gives.
/// </summary>
public class Robber
{
    /// <summary>
    /// True while a robber boss is among the robbers.
    /// </summary>
    public static bool hasBoss;

    public int id;
    public int quality;
    public bool isBoss;
    public bool defeated;
    public string name;
    public int leaderHeroId;
    public ResourceId rewardId1;
    public int rewardCount1;
    public ResourceId rewardId2;
    public int rewardCount2;
    public List<Soldier> soldiers = new List<Soldier>();
    public List<Soldier> originSoldiers = new List<Soldier>();
    public List<int> armyPos = new List<int>();
    public List<Resource> ress = new List<Resource>();
    public int totalSoldierCount;
    public int totalForce;

    /// <summary>
    /// A robber the player has already beaten (isWin) counts as defeated.
    /// </summary>
    public Robber(bool isBoss, bool isWin)
    {
        this.isBoss = isBoss;
        defeated = isWin;
        if (isBoss)
        {
            hasBoss = true;
        }
    }
}
