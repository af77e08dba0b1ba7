using System;

/// <summary>
/// One building of the city: level 0 is not built yet.
/// </summary>
public class Building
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
}
