using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// Holds the player's buildings, resources, soldiers, heroes, props and hero souls from the login
/// reply, forwards the engine's log to unityLogAction, and schedules the reminders while the game is
/// in the background.
/// </summary>
public class GameSystem : MonoBehaviour
{
    private static GameSystem instance;
    public static GameSystem Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("GameSystem");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<GameSystem>();
            }
            return instance;
        }
    }

    public Action<string, string, LogType> unityLogAction;

    public static Dictionary<BuildingId, Building> Buildings;
    public static Dictionary<ResourceId, Resource> Resources;
    public static Dictionary<SoldierId, Soldier> Soldiers;
    public static Dictionary<HeroId, Hero> Heros;
    public static Dictionary<PropId, Prop> Props;
    public static Dictionary<HeroId, HeroSoul> HeroSouls;

    void Awake()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (unityLogAction != null)
        {
            unityLogAction(logString, stackTrace, type);
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            NotificationManager.StartNotification();
        }
        else
        {
            NotificationManager.CleanNotification();
        }
    }

    public static int GetResourceCount(ResourceId id)
    {
        return Resources[id].ResourceCount;
    }

    public static void ChangeResourceCount(ResourceId id, int delta)
    {
        Resources[id].ResourceCount += delta;
    }

    /// <summary>
    /// Fills the player's state from the login reply.
    /// </summary>
    public static void LoadPlayerData(JsonObject data)
    {
        Instance.enabled = true;
        JsonObject player = (JsonObject)data["player"];
        Player.Load(player);
        City.Load(player);

        Resources = new Dictionary<ResourceId, Resource>();
        foreach (JsonObject item in (JsonArray)data["resources"])
        {
            Resource resource = new Resource((ResourceId)Convert.ToInt32(item["id"]));
            resource.ResourceCount = Convert.ToInt32(item["num"]);
            resource.ProduceRate = Convert.ToInt32(item["rate"]);
            Resources[resource.Id] = resource;
        }

        Buildings = new Dictionary<BuildingId, Building>();
        foreach (BuildingId id in Enum.GetValues(typeof(BuildingId)))
        {
            Buildings[id] = new Building(id) { BuildState = BuildState.Built };
        }
        foreach (JsonObject item in (JsonArray)data["buildings"])
        {
            Building building = Buildings[(BuildingId)Convert.ToInt32(item["id"])];
            building.Level = Convert.ToInt32(item["level"]);
            building.BuildState = (BuildState)Convert.ToInt32(item["state"]);
            building.BuildingRemainingTime = Convert.ToSingle(item["remain"]);
        }

        Soldiers = new Dictionary<SoldierId, Soldier>();
        foreach (JsonObject item in (JsonArray)data["soldiers"])
        {
            Soldier soldier = new Soldier((SoldierId)Convert.ToInt32(item["id"]));
            soldier.PopulationCount = Convert.ToInt32(item["num"]);
            soldier.Level = Convert.ToInt32(item["level"]);
            Soldiers[soldier.Id] = soldier;
        }

        Heros = new Dictionary<HeroId, Hero>();
        foreach (JsonObject item in (JsonArray)data["heros"])
        {
            Hero hero = new Hero((HeroId)Convert.ToInt32(item["id"]));
            hero.Level = Convert.ToInt32(item["level"]);
            hero.Gained = Convert.ToBoolean(item["gained"]);
            Heros[hero.Id] = hero;
        }

        Props = new Dictionary<PropId, Prop>();
        foreach (JsonObject item in (JsonArray)data["props"])
        {
            Prop prop = new Prop((PropId)Convert.ToInt32(item["id"]), Resources[(ResourceId)Convert.ToInt32(item["rid"])]);
            Props[prop.Id] = prop;
        }

        HeroSouls = new Dictionary<HeroId, HeroSoul>();
        foreach (JsonObject item in (JsonArray)data["heroSouls"])
        {
            HeroSoul soul = new HeroSoul((HeroId)Convert.ToInt32(item["id"]), Resources[(ResourceId)Convert.ToInt32(item["rid"])]);
            HeroSouls[soul.Id] = soul;
        }
    }

    public static void SetResourceCount(ResourceId id, int count)
    {
        Resources[id].ResourceCount = count;
    }

    /// <summary>
    /// The robbers from the last robber fetch (or the relic tile's enemies).
    /// </summary>
    public static List<Robber> robberDataList = new List<Robber>();

    /// <summary>
    /// Robbers may have come since the last fetch (the city grew, a random event met them).
    /// </summary>
    public static bool HasRobber;

    public static bool HasRobberAlive()
    {
        return robberDataList.Exists(r => !r.defeated);
    }

    /// <summary>
    /// The troops sent to a fight when none are chosen: every soldier the player has.
    /// </summary>
    public static Dictionary<SoldierId, int> normalPkSoldiers
    {
        get
        {
            Dictionary<SoldierId, int> soldiers = new Dictionary<SoldierId, int>();
            foreach (Soldier soldier in Soldiers.Values)
            {
                if (soldier.PopulationCount > 0)
                {
                    soldiers[soldier.Id] = soldier.PopulationCount;
                }
            }
            return soldiers;
        }
    }

    /// <summary>
    /// An army of a fight or an enemy: {armyid, num, begin: {num}}; fromBegin takes the count the
    /// army had before the fight.
    /// </summary>
    public static Soldier ConstructSoldier(JsonObject armyData, bool fromBegin = false)
    {
        Soldier soldier = new Soldier((SoldierId)Convert.ToInt32(armyData["armyid"]));
        JsonObject counts = fromBegin ? (JsonObject)armyData["begin"] : armyData;
        soldier.PopulationCount = Convert.ToInt32(counts["num"]);
        return soldier;
    }

    /// <summary>
    /// A hero of an enemy army: {heroid, herolv, sWisdom, sLeader, sForce, star}; the trained
    /// values and the stars are optional.
    /// </summary>
    public static Hero ConstructHero(JsonObject heroData)
    {
        Hero hero = new Hero((HeroId)Convert.ToInt32(heroData["heroid"]), Convert.ToInt32(heroData["herolv"]), true);
        object value;
        if (heroData.TryGetValue("sWisdom", out value))
        {
            hero.TrainWisdom = Convert.ToInt32(value);
        }
        if (heroData.TryGetValue("sLeader", out value))
        {
            hero.TrainLeadership = Convert.ToInt32(value);
        }
        if (heroData.TryGetValue("sForce", out value))
        {
            hero.TrainForce = Convert.ToInt32(value);
        }
        if (heroData.TryGetValue("star", out value))
        {
            hero.ELevel = Convert.ToInt32(value);
        }
        return hero;
    }

    /// <summary>
    /// Each soldier counts one; each hero leading them ten a level plus its trained force.
    /// </summary>
    public static int CalculateArmyFightingForce(List<Soldier> soldiers)
    {
        int force = 0;
        foreach (Soldier soldier in soldiers)
        {
            force += soldier.PopulationCount;
            foreach (Hero hero in soldier.InvadeSoldierStorage.Heros)
            {
                force += hero.Level * 10 + hero.TrainForce;
            }
        }
        return force;
    }

    /// <summary>
    /// Seconds since 1970 (UTC) by the device's clock, which the server's follows.
    /// </summary>
    public static double GetCurrentServerTime()
    {
        return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }
}
