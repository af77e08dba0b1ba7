using System.Collections.Generic;

/// <summary>
/// The heroes posted with a kind of soldier; the list is never null.
/// </summary>
public class BaseSoldierStorage
{
    private List<Hero> heros = new List<Hero>();

    public IList<Hero> Heros
    {
        get { return heros; }
    }

    public void AddHero(Hero hero)
    {
        heros.Add(hero);
    }
}
