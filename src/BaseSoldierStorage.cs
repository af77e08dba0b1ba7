using System.Collections.Generic;

/// <summary>
/// The heroes leading one kind of soldier, in its raid army or in its army prepared for a city
/// attack. Id is the soldier's id as int.
/// </summary>
public class BaseSoldierStorage : IHeroStorage
{
    private SoldierId soldierId;
    private List<Hero> heros = new List<Hero>();

    public BaseSoldierStorage(SoldierId soldierId)
    {
        this.soldierId = soldierId;
    }

    public int Id
    {
        get { return (int)soldierId; }
    }

    public List<Hero> Heros
    {
        get { return heros; }
    }
}
