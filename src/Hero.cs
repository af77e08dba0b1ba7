using System;

/// <summary>
/// One hero of the hero table, owned by the player when Gained.
/// </summary>
public class Hero
{
    public HeroId Id;
    public int Level;
    public Action<Hero> Event_Gain;

    private bool gained;

    public Hero(HeroId id)
    {
        Id = id;
    }

    public string NameText
    {
        get { return TextManager.GetText("hero_name_" + (int)Id); }
    }

    public bool Gained
    {
        get { return gained; }
        set
        {
            if (gained != value)
            {
                gained = value;
                if (value && Event_Gain != null)
                {
                    Event_Gain(this);
                }
            }
        }
    }

    /// <summary>
    /// The "new" badge of the hero's page.
    /// </summary>
    public bool HasNofity;
    public Action<Hero> Event_StateChanged;

    private HeroState state;
    private IHeroStorage heroStorage;

    public HeroState State
    {
        get { return state; }
    }

    /// <summary>
    /// The storage the hero is posted to; null when Free or in the family team.
    /// </summary>
    public IHeroStorage IHeroStorage
    {
        get { return heroStorage; }
    }

    public SLGSanGuo.DataClass.HeroData HeroData
    {
        get { return DataManager.GetHeroData((int)Id); }
    }

    /// <summary>
    /// Moves the hero from its storage's list to the new storage's list (either may be null).
    /// </summary>
    public void SetState(HeroState newState, IHeroStorage newStorage)
    {
        if (heroStorage != null)
        {
            heroStorage.Heros.Remove(this);
        }
        heroStorage = newStorage;
        if (newStorage != null)
        {
            newStorage.Heros.Add(this);
        }
        state = newState;
        if (Event_StateChanged != null)
        {
            Event_StateChanged(this);
        }
    }
}
