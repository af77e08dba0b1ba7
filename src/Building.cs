using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

/// <summary>
/// One building of the city: level 0 is not built yet.
/// </summary>
public class Building : IHeroStorage
{
    public BuildingId Id;
    public Action<Building> Event_LevelChanged;

    private int level;

    public Building(BuildingId id)
    {
        Id = id;
    }

    private BuildState buildState;
    /// <summary>
    /// Setting Building (a new construction or a level-up starts) raises Event_BuildStart.
    /// </summary>
    public BuildState BuildState
    {
        get { return buildState; }
        set
        {
            buildState = value;
            if (value == BuildState.Building && Event_BuildStart != null)
            {
                Event_BuildStart(this);
            }
        }
    }

    /// <summary>
    /// Seconds left until the building under construction is finished.
    /// </summary>
    public float BuildingRemainingTime;

    public string NameText
    {
        get { return TextManager.GetText("building_name_" + (int)Id); }
    }

    public int Level
    {
        get { return level; }
        set
        {
            if (level != value)
            {
                bool wasBuilt = level > 0;
                level = value;
                if (Event_LevelChanged != null)
                {
                    Event_LevelChanged(this);
                }
                if (!wasBuilt && Event_NewBuilt != null)
                {
                    Event_NewBuilt(this);
                }
                if (level == 0 && Event_Destroy != null)
                {
                    Event_Destroy(this);
                }
            }
        }
    }

    public Action<Building> Event_BuildStart;
    public Action<Hero> Event_Heros_Changed;
    /// <summary>
    /// Something that changes the building's production or storage (its heroes' bonus) changed.
    /// </summary>
    public Action Event_ProduceImpact_Changed;

    /// <summary>
    /// A format text; its arguments depend on the building's effect (see BuildingItem).
    /// </summary>
    public string DescriptionText
    {
        get { return TextManager.GetText("building_description_" + (int)Id); }
    }

    public BuildingData BuildingData
    {
        get { return DataManager.GetBuildingData((int)Id); }
    }

    public BuildingLevelData BuildingLevelData
    {
        get { return DataManager.GetBuildingLevelDatas((int)Id).Get(Level); }
    }

    public Action<Building> Event_Unlock;

    private List<Hero> heros = new List<Hero>();

    public bool Unlocked
    {
        get { return level > 0; }
    }

    int IHeroStorage.Id
    {
        get { return (int)Id; }
    }

    /// <summary>
    /// The heroes posted to the building.
    /// </summary>
    public IList<Hero> Heros
    {
        get { return heros; }
    }

    public int HeroMaxCount
    {
        get { return Constant.CityLevelToHeroMaxCount(City.CityLevel); }
    }

    public void SetHerosToList(List<Hero> newHeros)
    {
        heros = new List<Hero>(newHeros);
        if (Event_Heros_Changed != null)
        {
            Event_Heros_Changed(null);
        }
    }

    /// <summary>
    /// Raised when the building gets its first level, and when it falls back to level 0.
    /// </summary>
    public Action<Building> Event_NewBuilt;
    public Action<Building> Event_Destroy;
}
