/*
 * Keeps each game table in a static field once it is loaded. The text table is replaced as a whole
 * by SetTextDatas and read by key. Each other table is fetched from AssetManager the first time a
 * getter asks for it, and is reused after that. Row getters pass their key to the table's Get.
 * Building level tables work differently: they are cached in a dictionary with one entry per
 * building id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SLGSanGuo.DataClass;

/// <summary>
/// The game's data tables. The text table is set by GameManager; the other tables load on first use
/// from the bundles in the persistent DataClass folder (packaged or hot data) through AssetManager.
/// </summary>
public class DataManager
{
    public static bool textDataLoaded = false;
    public static Action Event_TextData_Loaded;

    /// <summary>
    /// Starts out empty, so a lookup that runs before SetTextDatas finds nothing instead of
    /// failing.
    /// </summary>
    private static Dictionary<string, TextData> textDataDict = new Dictionary<string, TextData>();

    public static void SetTextDatas(TextDatas textDatas)
    {
        // Each call builds a new dictionary, which drops every key of the previous text table. A
        // null argument leaves the table empty.
        textDataDict = new Dictionary<string, TextData>();
        if (textDatas != null)
        {
            foreach (TextData textData in textDatas.list)
            {
                // Uses indexer assignment rather than Add, so a repeated key keeps its last row
                // and does not throw.
                textDataDict[textData.key] = textData;
            }
        }
    }

    /// <summary>
    /// Null when the key has no text, also before any text is loaded.
    /// </summary>
    public static TextData GetTextData(string key)
    {
        TextData textData;
        return textDataDict.TryGetValue(key, out textData) ? textData : null;
    }

    private static VipDatas vipDatas;
    private static TutorialDatas tutorialDatas;
    private static CityLevelDatas cityLevelDatas;

    public static VipDatas GetVipDatas()
    {
        return LoadTable(ref vipDatas);
    }

    public static VipData GetVipData(int vipLevel)
    {
        return GetVipDatas().Get(vipLevel);
    }

    public static TutorialDatas GetTutorialDatas()
    {
        return LoadTable(ref tutorialDatas);
    }

    public static CityLevelDatas GetCityLevelDatas()
    {
        return LoadTable(ref cityLevelDatas);
    }

    public static CityLevelData GetCityLevelData(int level)
    {
        // CityLevelDatas keys its rows by Level, so a level with no row yields null.
        return GetCityLevelDatas().Get(level);
    }

    private static T LoadTable<T>(ref T table) where T : UnityEngine.Object
    {
        // The UnityEngine.Object constraint makes this == use Unity's equality, so a destroyed
        // table also counts as null and is loaded again. If the load fails, or the asset is not a
        // T, the field stays null and the next call tries again.
        if (table == null)
        {
            // The asset is named after the type: for VipDatas, the bundle is VipDatas.unity3d and
            // the asset is VipDatas.
            string name = typeof(T).Name;
            table = AssetManager.LoadData(name + ".unity3d", name) as T;
        }
        return table;
    }

    private static TraderDatas traderDatas;
    private static NewRechargeDatas newRechargeDatas;

    public static TraderDatas GetTraderDatas()
    {
        return LoadTable(ref traderDatas);
    }

    public static NewRechargeDatas GetNewRechargeDatas()
    {
        return LoadTable(ref newRechargeDatas);
    }

    public static NewRechargeData GetNewRechargeData(int id)
    {
        return GetNewRechargeDatas().Get(id);
    }

    private static ResourceDatas resourceDatas;
    private static BuildingDatas buildingDatas;
    private static HeroDatas heroDatas;
    private static SkillDatas skillDatas;
    private static WorkerDatas workerDatas;
    private static GiftDatas giftDatas;
    /// <summary>
    /// Keyed by building id, because each building's level table is a separate asset in one bundle.
    /// </summary>
    private static Dictionary<int, BuildingLevelDatas> buildingLevelDatas = new Dictionary<int, BuildingLevelDatas>();

    public static ResourceDatas GetResourceDatas()
    {
        return LoadTable(ref resourceDatas);
    }

    public static BuildingData GetBuildingData(int id)
    {
        return LoadTable(ref buildingDatas).Get(id);
    }

    private static VassalDatas vassalDatas;
    private static RelicPosDatas relicPosDatas;

    public static HeroDatas GetHeroDatas()
    {
        // Shares the heroDatas field with GetHeroData, so whichever of the two runs first loads
        // the table for both.
        return LoadTable(ref heroDatas);
    }

    public static VassalData GetVassalData(int taxLevel)
    {
        return LoadTable(ref vassalDatas).Get(taxLevel);
    }

    public static RelicPosDatas GetRelicPosDatas()
    {
        return LoadTable(ref relicPosDatas);
    }

    /// <summary>
    /// The level table of one building; the bundle holds one table a building, named after its id.
    /// </summary>
    public static BuildingLevelDatas GetBuildingLevelDatas(int buildingId)
    {
        BuildingLevelDatas table;
        // A null result is stored as well, so an id that has no table is not fetched again. For
        // building 3, the asset loaded is BuildingLevelDatas3.
        if (!buildingLevelDatas.TryGetValue(buildingId, out table))
        {
            table = AssetManager.LoadData("BuildingLevelDatas.unity3d", "BuildingLevelDatas" + buildingId) as BuildingLevelDatas;
            buildingLevelDatas[buildingId] = table;
        }
        return table;
    }

    private static SoulResolveDatas soulResolveDatas;
    private static FBTaskDatas fbTaskDatas;

    /// <summary>
    /// Null for an id the hero table lacks.
    /// </summary>
    public static HeroData GetHeroData(int id)
    {
        return LoadTable(ref heroDatas).Get(id);
    }

    public static SkillData GetSkillData(int id)
    {
        return LoadTable(ref skillDatas).Get(id);
    }

    public static WorkerData GetWorkerData(int id)
    {
        return LoadTable(ref workerDatas).Get(id);
    }

    public static GiftData GetGiftData(int id)
    {
        return LoadTable(ref giftDatas).Get(id);
    }

    public static SoulResolveData GetSoulResolveData(int quality)
    {
        return LoadTable(ref soulResolveDatas).Get(quality);
    }

    public static FBTaskData GetFBTaskData(int id)
    {
        return LoadTable(ref fbTaskDatas).Get(id);
    }

    private static SoldierDatas soldierDatas;

    public static SoldierData GetSoldierData(int id)
    {
        return LoadTable(ref soldierDatas).Get(id);
    }

    public static FBTaskDatas GetFBTaskDatas()
    {
        // Shares fbTaskDatas with GetFBTaskData, so either call loads the table once for both.
        return LoadTable(ref fbTaskDatas);
    }

    private static NPCCityDatas npcCityDatas;

    /// <summary>
    /// The area of the map with that id.
    /// </summary>
    public static NPCCityData GetNPCCityData(int areaId)
    {
        return LoadTable(ref npcCityDatas).Get(areaId);
    }
}
