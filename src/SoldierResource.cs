/// <summary>
/// A kind of soldier seen as a resource, for the count popups: its name, icon and troop count.
/// </summary>
public class SoldierResource : Resource
{
    private Soldier soldier;

    public SoldierResource(Soldier soldier) : base(default(ResourceId))
    {
        this.soldier = soldier;
    }

    public override string NameText
    {
        get { return soldier.NameText; }
    }

    public override string SpriteNameText
    {
        get { return "soldier_" + (int)soldier.Id; }
    }

    public override int ResourceCount
    {
        get { return soldier.PopulationCount; }
        set { soldier.PopulationCount = value; }
    }
}
