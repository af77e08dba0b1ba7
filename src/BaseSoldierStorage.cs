using System;
using System.Collections.Generic;

/// <summary>
/// A troop of one soldier kind with the heroes leading it: its raid army, its army prepared for a
/// city attack, or a troop put together for an event.
/// </summary>
public class BaseSoldierStorage : IHeroStorage
{
    public event Action<Hero> Event_Heros_Changed;

    protected readonly Soldier soldier;
    private List<Hero> heros = new List<Hero>();

    public BaseSoldierStorage(Soldier soldier)
    {
        this.soldier = soldier;
    }

    public int Id
    {
        get { return (int)soldier.Id; }
    }

    public IList<Hero> Heros
    {
        get { return heros; }
    }

    public int HeroMaxCount
    {
        get { return soldier.HeroMaxCount; }
    }

    /// <summary>
    /// Soldiers in the troop; below 0 when unknown.
    /// </summary>
    public virtual int PopulationCount
    {
        get { return soldier.PopulationCount; }
    }

    public void SetHerosToList(List<Hero> newHeros)
    {
        heros = new List<Hero>(newHeros);
        if (Event_Heros_Changed != null)
        {
            Event_Heros_Changed(null);
        }
    }

    public void AddHero(Hero hero)
    {
        heros.Add(hero);
    }
}
