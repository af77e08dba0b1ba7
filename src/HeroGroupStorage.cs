using System.Collections.Generic;

/// <summary>
/// A hero preset's row as a storage, for choosing its heroes: Id is the soldier's or building's id,
/// SaveType the kind of preset it belongs to.
/// </summary>
public class HeroGroupStorage : IHeroStorage
{
    private int id;
    private HeroGroupSaveType saveType;
    private List<Hero> heros = new List<Hero>();

    public HeroGroupStorage(int id, HeroGroupSaveType saveType)
    {
        this.id = id;
        this.saveType = saveType;
    }

    public int Id
    {
        get { return id; }
    }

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
    }

    public HeroGroupSaveType SaveType
    {
        get { return saveType; }
    }
}
