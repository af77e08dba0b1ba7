using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// The player's clan, from the login reply's player data: its members and the arena's phase.
/// </summary>
public class Family
{
    public int Id;
    public FamilyArenaState ArenaState;
    public List<FamilyMember> MemberList = new List<FamilyMember>();

    public static Family Load(JsonObject data)
    {
        Family family = new Family();
        family.Id = Convert.ToInt32(data["id"]);
        family.ArenaState = (FamilyArenaState)Convert.ToInt32(data["arenaState"]);
        foreach (JsonObject member in (JsonArray)data["members"])
        {
            family.MemberList.Add(FamilyMember.Load(member));
        }
        return family;
    }

    /// <summary>
    /// The member of that uid, or null.
    /// </summary>
    public FamilyMember GetMember(long uid)
    {
        return MemberList.Find(m => m.uid == uid);
    }


    public bool ContainsPlayer(int uid)
    {
        return GetMember(uid) != null;
    }
}
