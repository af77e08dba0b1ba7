using System;
using System.Collections.Generic;

/// <summary>
/// A troop of one soldier kind with the heroes leading it.
/// </summary>
public abstract class BaseSoldierStorage : IHeroStorage
{
    public event Action<Hero> Event_Heros_Changed;

    protected readonly Soldier soldier;
    private List<Hero> heros = new List<Hero>();

    protected BaseSoldierStorage(Soldier soldier)
    {
        this.soldier = soldier;
    }

    public IList<Hero> Heros
    {
        get { return heros.AsReadOnly(); }
    }

    public int HeroMaxCount
    {
        get { return soldier.HeroMaxCount; }
    }

    /// <summary>
    /// Soldiers in the troop; below 0 when unknown.
    /// </summary>
    public abstract int PopulationCount { get; }

    public void SetHerosToList(List<Hero> newHeros)
    {
        heros = new List<Hero>(newHeros);
        if (Event_Heros_Changed != null)
        {
            Event_Heros_Changed(null);
        }
    }
}
