/*
 * Holds another player's profile as plain fields. Reset clears every field to zero, empty text or
 * false. Parse fills the fields from the GetPlayerInfo reply by reading and converting each key.
 * It then walks the rank array and stores each entry's rnow and rval in the rank and value pair
 * chosen by its rtype.
 */
using System;
using SimpleJson;

/// <summary>
/// Another player's profile (kept by a vassal), from the GetPlayerInfo reply.
/// </summary>
public class PlayerInfo
{
    public int playerId;
    public string playerName;
    public int playerIconId;
    public int playerFamilyId;
    public string playerFamilyName;
    public FamilyRole familyRole;
    public int cityAreaId;
    public int cityLevel;
    public int population;
    public int subCityCount;
    public int officer;
    public int vip;
    public string platformId;
    public int buildingRank, buildingValue;
    public int herosRank, herosValue;
    public int fightingRank, fightingValue;
    public bool isNPC;

    public void Reset()
    {
        playerId = playerIconId = playerFamilyId = cityAreaId = cityLevel = population = subCityCount = officer = vip = 0;
        playerName = playerFamilyName = platformId = string.Empty;
        // The literal 0 converts to FamilyRole without a cast and need not name a member.
        familyRole = 0;
        buildingRank = buildingValue = herosRank = herosValue = fightingRank = fightingValue = 0;
        isNPC = false;
    }

    /// <summary>
    /// The reply: {uid, nick, icon, vip, cityLevel, area, population, subNum, officer, platform,
    /// teamid, teamName, role, rank: [{rtype (RankingClass), rnow, rval}]}.
    /// </summary>
    public void Parse(JsonObject data)
    {
        playerId = Convert.ToInt32(data["uid"]);
        playerName = Convert.ToString(data["nick"]);
        playerIconId = Convert.ToInt32(data["icon"]);
        playerFamilyId = Convert.ToInt32(data["teamid"]);
        playerFamilyName = Convert.ToString(data["teamName"]);
        familyRole = (FamilyRole)Convert.ToInt32(data["role"]);
        cityAreaId = Convert.ToInt32(data["area"]);
        cityLevel = Convert.ToInt32(data["cityLevel"]);
        population = Convert.ToInt32(data["population"]);
        subCityCount = Convert.ToInt32(data["subNum"]);
        officer = Convert.ToInt32(data["officer"]);
        vip = Convert.ToInt32(data["vip"]);
        platformId = Convert.ToString(data["platform"]);
        // Parse does not clear the rank fields, so a ranking missing from the array keeps whatever
        // pair it held before. A type that appears twice overwrites the earlier pair.
        foreach (JsonObject one in (JsonArray)data["rank"])
        {
            int rank = Convert.ToInt32(one["rnow"]);
            int value = Convert.ToInt32(one["rval"]);
            // For example, {rtype: 2, rnow: 5, rval: 1200} sets buildingRank to 5 and
            // buildingValue to 1200. An rtype other than 1, 2 or 3 matches no case and is skipped.
            switch ((RankingClass)Convert.ToInt32(one["rtype"]))
            {
                case RankingClass.Battle:
                    fightingRank = rank;
                    fightingValue = value;
                    break;
                case RankingClass.Building:
                    buildingRank = rank;
                    buildingValue = value;
                    break;
                case RankingClass.Hero:
                    herosRank = rank;
                    herosValue = value;
                    break;
            }
        }
    }
}
