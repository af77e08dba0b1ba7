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

    private static Dictionary<string, TextData> textDataDict = new Dictionary<string, TextData>();

    public static void SetTextDatas(TextDatas textDatas)
    {
        textDataDict = new Dictionary<string, TextData>();
        if (textDatas != null)
        {
            foreach (TextData textData in textDatas.list)
            {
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
        return GetCityLevelDatas().Get(level);
    }

    private static T LoadTable<T>(ref T table) where T : UnityEngine.Object
    {
        if (table == null)
        {
            string name = typeof(T).Name;
            table = AssetManager.LoadData(name + ".unity3d", name) as T;
        }
        return table;
    }

    private static HeroDatas heroDatas;
    private static VassalDatas vassalDatas;
    private static RelicPosDatas relicPosDatas;
    private static Dictionary<int, BuildingLevelDatas> buildingLevelDatas = new Dictionary<int, BuildingLevelDatas>();

    public static HeroDatas GetHeroDatas()
    {
        return LoadTable(ref heroDatas);
    }

    public static HeroData GetHeroData(int id)
    {
        return GetHeroDatas().Get(id);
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
    /// The levels of one building: the asset "BuildingLevelDatas&lt;id&gt;" of the bundle.
    /// </summary>
    public static BuildingLevelDatas GetBuildingLevelDatas(int buildingId)
    {
        BuildingLevelDatas table;
        if (!buildingLevelDatas.TryGetValue(buildingId, out table))
        {
            table = AssetManager.LoadData("BuildingLevelDatas.unity3d", "BuildingLevelDatas" + buildingId) as BuildingLevelDatas;
            buildingLevelDatas[buildingId] = table;
        }
        return table;
    }
}
