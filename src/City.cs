using System;
using SimpleJson;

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
}
