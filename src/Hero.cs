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

    public string SpriteNameText
    {
        get { return "hero_" + (int)Id; }
    }
}
