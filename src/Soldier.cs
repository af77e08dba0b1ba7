using SLGSanGuo.DataClass;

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

    public System.Action<Population> Event_Unlock;

    private BaseSoldierStorage invadeSoldierStorage;
    private BaseSoldierStorage attackCityPreparedSoldierStorage;

    public bool Unlocked
    {
        get { return Level > 0; }
    }

    /// <summary>
    /// Shown in the army lists and presets: every unlocked soldier.
    /// </summary>
    public bool EnableShow
    {
        get { return Unlocked; }
    }

    /// <summary>
    /// The heroes leading this soldier's raid army.
    /// </summary>
    public BaseSoldierStorage InvadeSoldierStorage
    {
        get
        {
            if (invadeSoldierStorage == null)
            {
                invadeSoldierStorage = new BaseSoldierStorage(this);
            }
            return invadeSoldierStorage;
        }
    }

    /// <summary>
    /// The heroes leading this soldier's army prepared for a city attack.
    /// </summary>
    public BaseSoldierStorage AttackCityPreparedSoldierStorage
    {
        get
        {
            if (attackCityPreparedSoldierStorage == null)
            {
                attackCityPreparedSoldierStorage = new BaseSoldierStorage(this);
            }
            return attackCityPreparedSoldierStorage;
        }
    }

    /// <summary>
    /// Heroes that can lead a troop of this soldier.
    /// </summary>
    public int HeroMaxCount;

    /// <summary>
    /// Position of the troop in an event's line-up, 0 when it has none.
    /// </summary>
    public int TempPosition { get; set; }

    public TempSoldierStorage TempSoldierStorage;

    public string SpriteNameText
    {
        get { return "soldier_" + (int)Id; }
    }

    public SoldierData SoldierData
    {
        get { return DataManager.GetSoldierData((int)Id); }
    }

    public int DisplayLevel
    {
        get { return Level; }
    }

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
