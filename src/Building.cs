using System;
using System.Collections.Generic;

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

    public BuildState BuildState;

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
                level = value;
                if (Event_LevelChanged != null)
                {
                    Event_LevelChanged(this);
                }
            }
        }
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
    public List<Hero> Heros
    {
        get { return heros; }
    }
}
