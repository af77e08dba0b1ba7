/// <summary>
/// A troop put together for one event (the clan arena): its own soldier count, apart from the
/// player's soldiers at home.
/// </summary>
public class TempSoldierStorage : BaseSoldierStorage
{
    private int populationCount;

    public TempSoldierStorage(Soldier soldier, int populationCount) : base(soldier)
    {
        this.populationCount = populationCount;
    }

    public override int PopulationCount
    {
        get { return populationCount; }
    }
}
