using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJson;
using SLGSanGuo.DataClass;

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
    /// Fills the player's state from the login reply. A login after a lost connection updates the
    /// objects loaded before, to which the pages are bound.
    /// </summary>
    public static void LoadPlayerData(JsonObject data)
    {
        Instance.enabled = true;
        bool first = Resources == null;
        resourceDatas = DataManager.GetResourceDatas();
        JsonObject player = (JsonObject)data["player"];
        Player.Load(player);
        City.Load(player);

        Resources = Resources ?? new Dictionary<ResourceId, Resource>();
        foreach (JsonObject item in (JsonArray)data["resources"])
        {
            Resource resource = Loaded(Resources, (ResourceId)Convert.ToInt32(item["id"]), id => new Resource(id));
            resource.ResourceCount = Convert.ToInt32(item["num"]);
            resource.ProduceRate = Convert.ToInt32(item["rate"]);
        }

        Buildings = Buildings ?? new Dictionary<BuildingId, Building>();
        foreach (BuildingId id in Enum.GetValues(typeof(BuildingId)))
        {
            Loaded(Buildings, id, b => new Building(b) { BuildState = BuildState.Built });
        }
        foreach (JsonObject item in (JsonArray)data["buildings"])
        {
            Building building = Buildings[(BuildingId)Convert.ToInt32(item["id"])];
            building.Level = Convert.ToInt32(item["level"]);
            building.BuildState = (BuildState)Convert.ToInt32(item["state"]);
            building.BuildingRemainingTime = Convert.ToSingle(item["remain"]);
        }

        Soldiers = Soldiers ?? new Dictionary<SoldierId, Soldier>();
        foreach (JsonObject item in (JsonArray)data["soldiers"])
        {
            Soldier soldier = Loaded(Soldiers, (SoldierId)Convert.ToInt32(item["id"]), id => new Soldier(id));
            soldier.PopulationCount = Convert.ToInt32(item["num"]);
            soldier.Level = Convert.ToInt32(item["level"]);
        }

        Heros = Heros ?? new Dictionary<HeroId, Hero>();
        foreach (JsonObject item in (JsonArray)data["heros"])
        {
            Hero hero = Loaded(Heros, (HeroId)Convert.ToInt32(item["id"]), id => new Hero(id));
            hero.Level = Convert.ToInt32(item["level"]);
            hero.Gained = Convert.ToBoolean(item["gained"]);
        }

        Workers = Workers ?? new Dictionary<WorkerId, Worker>();
        foreach (JsonObject item in (JsonArray)data["workers"])
        {
            Worker worker = Loaded(Workers, (WorkerId)Convert.ToInt32(item["id"]), id => new Worker(id));
            worker.PopulationCount = Convert.ToInt32(item["num"]);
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
        LoadHeroPosts((JsonArray)data["heros"]);
        if (first)
        {
            WatchTotals();
        }
    }

    /// <summary>
    /// The object of that id loaded before, else a new one.
    /// </summary>
    private static T Loaded<K, T>(Dictionary<K, T> loaded, K id, Func<K, T> create)
    {
        T value;
        if (!loaded.TryGetValue(id, out value))
        {
            loaded[id] = value = create(id);
        }
        return value;
    }

    /// <summary>
    /// Posts the heroes where the login reply says: state (HeroState) and sid, the building or
    /// soldier holding them.
    /// </summary>
    private static void LoadHeroPosts(JsonArray heros)
    {
        foreach (JsonObject item in heros)
        {
            HeroState state = (HeroState)Convert.ToInt32(item["state"]);
            int sid = Convert.ToInt32(item["sid"]);
            IHeroStorage storage = null;
            switch (state)
            {
                case HeroState.InBuilding:
                    storage = Buildings[(BuildingId)sid];
                    break;
                case HeroState.InArmy:
                    storage = Soldiers[(SoldierId)sid].InvadeSoldierStorage;
                    break;
                case HeroState.AttackCityPrepared:
                    storage = Soldiers[(SoldierId)sid].AttackCityPreparedSoldierStorage;
                    break;
            }
            Heros[(HeroId)Convert.ToInt32(item["id"])].SetState(state, storage);
        }
    }

    public static Dictionary<WorkerId, Worker> Workers;
    public static ResourceDatas resourceDatas;

    /// <summary>
    /// Raised when the game has been entered again and the server's data replaced the local state.
    /// </summary>
    public Action Event_ReenterGame_Finished;

    public static void SetResourceCount(ResourceId id, int count)
    {
        Resources[id].ResourceCount = count;
    }

    /// <summary>
    /// The store house holds its level's capacity of each resource.
    /// </summary>
    public static bool IsResourceFull(ResourceId id)
    {
        return GetResourceCount(id) >= (int)Buildings[BuildingId.StoreHouse].BuildingLevelData.EffectValue;
    }

    /// <summary>
    /// The houses' population limit, times one plus the VIP level's bonus.
    /// </summary>
    public static int TotalPopulationLimit
    {
        get { return (int)Buildings[BuildingId.House].BuildingLevelData.EffectValue * (1 + DataManager.GetVipData(Player.Vip).PeoplePlus); }
    }

    /// <summary>
    /// Troops of an event from the server, apart from the player's soldiers: one soldier each
    /// {id, num, level, pos, heros: [hero id]}, leading up to heroMaxCount heroes. The heroes are
    /// new objects carrying only their id.
    /// </summary>
    public static List<Soldier> ConstructSolderList(JsonArray troops, int heroMaxCount)
    {
        List<Soldier> soldiers = new List<Soldier>();
        foreach (JsonObject item in troops)
        {
            Soldier soldier = new Soldier((SoldierId)Convert.ToInt32(item["id"]));
            soldier.Level = Convert.ToInt32(item["level"]);
            soldier.HeroMaxCount = heroMaxCount;
            soldier.TempPosition = Convert.ToInt32(item["pos"]);
            soldier.TempSoldierStorage = new TempSoldierStorage(soldier, Convert.ToInt32(item["num"]));
            List<Hero> heros = new List<Hero>();
            foreach (object heroId in (JsonArray)item["heros"])
            {
                heros.Add(new Hero((HeroId)Convert.ToInt32(heroId)));
            }
            soldier.TempSoldierStorage.SetHerosToList(heros);
            soldiers.Add(soldier);
        }
        return soldiers;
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

    /// <summary>
    /// Whether the player has soldiers to fight with; without, showTip tells the player so.
    /// </summary>
    public bool CheckHasArmy(bool showTip)
    {
        foreach (Soldier soldier in Soldiers.Values)
        {
            if (soldier.PopulationCount > 0)
            {
                return true;
            }
        }
        if (showTip)
        {
            UISystem.ShowDialog(TextManager.GetText("no_army"));
        }
        return false;
    }

    public Action Event_TotalBuildingChanged;
    public Action Event_TotalPopulationChanged;
    public Action Event_TotalWorkerChanged;
    public Action Event_TotalSoldierChanged;
    public Action Event_OwnedHeroCountChanged;

    public static int GetWorkerCount(WorkerId id)
    {
        return Workers[id].PopulationCount;
    }

    /// <summary>
    /// The buildings built (level above 0).
    /// </summary>
    public static int TotalBuildingCount
    {
        get { return Buildings.Values.Count(b => b.Level > 0); }
    }

    /// <summary>
    /// The city's people: the civilians and the workers.
    /// </summary>
    public static int TotalPopulation
    {
        get { return Workers.Values.Sum(w => w.PopulationCount); }
    }

    public static int TotalWorkerCount
    {
        get { return Workers.Values.Where(w => w.Id != WorkerId.Civilian).Sum(w => w.PopulationCount); }
    }

    public static int TotalSoldierCount
    {
        get { return Soldiers.Values.Sum(s => s.PopulationCount); }
    }

    public static int CurrentOwnedHeroCount
    {
        get { return Heros.Values.Count(h => h.Gained); }
    }

    /// <summary>
    /// Raises the totals' events when a building's level, a worker's or soldier's count or a
    /// hero's ownership changes (the houses' level also sets the population limit).
    /// </summary>
    private static void WatchTotals()
    {
        foreach (Building building in Buildings.Values)
        {
            building.Event_LevelChanged += b =>
            {
                Raise(Instance.Event_TotalBuildingChanged);
                if (b.Id == BuildingId.House)
                {
                    Raise(Instance.Event_TotalPopulationChanged);
                }
            };
        }
        foreach (Worker worker in Workers.Values)
        {
            worker.Event_PopulationCountChanged += p =>
            {
                Raise(Instance.Event_TotalPopulationChanged);
                Raise(Instance.Event_TotalWorkerChanged);
            };
        }
        foreach (Soldier soldier in Soldiers.Values)
        {
            soldier.Event_PopulationCountChanged += p => Raise(Instance.Event_TotalSoldierChanged);
        }
        foreach (Hero hero in Heros.Values)
        {
            hero.Event_Gain += h => Raise(Instance.Event_OwnedHeroCountChanged);
            hero.Event_Lose += h => Raise(Instance.Event_OwnedHeroCountChanged);
        }
    }

    private static void Raise(Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
