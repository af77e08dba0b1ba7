using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// The player's city: its level and class; City.Instance carries the change events.
/// </summary>
public class City
{
    private static City instance;
    public static City Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new City();
            }
            return instance;
        }
    }

    public Action Event_LevelChanged;

    public static int CityClass;

    private static int cityLevel;
    public static int CityLevel
    {
        get { return cityLevel; }
        set
        {
            cityLevel = value;
            if (Instance.Event_LevelChanged != null)
            {
                Instance.Event_LevelChanged();
            }
        }
    }

    public static void Load(JsonObject player)
    {
        CityClass = Convert.ToInt32(player["cityClass"]);
        CityLevel = Convert.ToInt32(player["cityLevel"]);
        SubCityCount = Convert.ToInt32(player["subNum"]);
    }

    /// <summary>
    /// The name of a city class (" Village", " Town", ...).
    /// </summary>
    public static string GetCityClassText(int cityClass)
    {
        return TextManager.GetText("city_class_" + cityClass);
    }

    public static string GetCityLevelNameText(int level)
    {
        return string.Format(TextManager.GetText("city_level"), level);
    }

    public Action Event_SubCityCountChanged;

    /// <summary>
    /// The sub-cities as last fetched (the city details' sub-city list).
    /// </summary>
    public static List<SubCity> SubCitys = new List<SubCity>();

    private static int subCityCount;
    public static int SubCityCount
    {
        get { return subCityCount; }
        set
        {
            subCityCount = value;
            if (Instance.Event_SubCityCountChanged != null)
            {
                Instance.Event_SubCityCountChanged();
            }
        }
    }

    public static CityLevelData CityLevelData
    {
        get { return DataManager.GetCityLevelData(CityLevel); }
    }

    /// <summary>
    /// The sub-cities the city's level allows.
    /// </summary>
    public static int SubCityLimit
    {
        get { return CityLevelData.SubcityLimit; }
    }

    /// <summary>
    /// The name of the city's level.
    /// </summary>
    public static string CityNameText
    {
        get { return TextManager.GetText("city_level_name_" + CityLevel); }
    }

    public static string CityClassText
    {
        get { return GetCityClassText(CityClass); }
    }
}
