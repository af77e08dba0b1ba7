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

    public int TrainWisdom;
    public int TrainLeadership;
    public int TrainForce;
    /// <summary>
    /// The hero's stars.
    /// </summary>
    public int ELevel;
    public bool IsEnemy;

    /// <summary>
    /// A hero of another side (an enemy's or another player's), not one of the player's.
    /// </summary>
    public Hero(HeroId id, int level, bool isEnemy) : this(id)
    {
        Level = level;
        IsEnemy = isEnemy;
    }

    public SLGSanGuo.DataClass.HeroData HeroData
    {
        get { return DataManager.GetHeroData((int)Id); }
    }
}
