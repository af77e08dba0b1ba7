/// <summary>
/// One kind of soldier and the player's troops of it.
/// </summary>
public class Soldier : Population
{
    public SoldierId Id;
    public int Level;

    public Soldier(SoldierId id)
    {
        Id = id;
    }

    public string NameText
    {
        get { return TextManager.GetText("soldier_name_" + (int)Id); }
    }

    /// <summary>
    /// How many heroes can lead this kind of soldier.
    /// </summary>
    public int HeroMaxCount;

    public BaseSoldierStorage InvadeSoldierStorage = new BaseSoldierStorage();

    private SoldierResource resource;
    public Resource Resource
    {
        get
        {
            if (resource == null)
            {
                resource = new SoldierResource(this);
            }
            return resource;
        }
    }
}
