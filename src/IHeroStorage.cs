using System.Collections.Generic;

/// <summary>
/// A place heroes are posted to: a building, a soldier's troop or a hero preset's row. Id is the
/// building's or soldier's id as int.
/// </summary>
public interface IHeroStorage
{
    int Id { get; }
    IList<Hero> Heros { get; }
    int HeroMaxCount { get; }
    void SetHerosToList(List<Hero> heros);
}
