using System;

/// <summary>
/// A kind of people of the city (workers, soldiers) and how many there are.
/// </summary>
public class Population
{
    public Action<Population> Event_PopulationCountChanged;

    private int populationCount;

    public int PopulationCount
    {
        get { return populationCount; }
        set
        {
            if (populationCount != value)
            {
                populationCount = value;
                if (Event_PopulationCountChanged != null)
                {
                    Event_PopulationCountChanged(this);
                }
            }
        }
    }

    /// <summary>
    /// Food one of them eats.
    /// </summary>
    public int ConsumeFoodSingleCount;
}
