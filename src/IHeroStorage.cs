using System.Collections.Generic;

/// <summary>
/// Something heroes are put in (a troop, a building): its heroes and how many it takes.
/// </summary>
public interface IHeroStorage
{
    IList<Hero> Heros { get; }

    int HeroMaxCount { get; }

    void SetHerosToList(List<Hero> heros);
}
