using System;
using System.Collections.Generic;
using System.Linq;
using SLGSanGuo.DataClass;

/// <summary>
/// One hero of the hero table, owned by the player when Gained.
/// </summary>
public class Hero
{
    public HeroId Id;
    public Action<Hero> Event_Gain;

    private bool gained;

    public Hero(HeroId id)
    {
        Id = id;
        if (HeroData != null)
        {
            for (int i = 0; i < HeroData.SkillList.Count; i++)
            {
                SkillData skillData = DataManager.GetSkillData(HeroData.SkillList[i]);
                heroSkillList.Add(new HeroSkill(this, i, skillData));
                if (skillData.BuildingID != 0 && !skillImpactedBuildingIdList.Contains(skillData.BuildingID))
                {
                    skillImpactedBuildingIdList.Add(skillData.BuildingID);
                }
            }
        }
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
                else if (!value && Event_Lose != null)
                {
                    Event_Lose(this);
                }
            }
        }
    }

    public Action<Hero> Event_LevelChanged;

    /// <summary>
    /// The hero's skills, in the order they unlock, and the buildings (ids) they work in.
    /// </summary>
    public List<HeroSkill> heroSkillList = new List<HeroSkill>();
    public List<int> skillImpactedBuildingIdList = new List<int>();

    private int level;
    public int Level
    {
        get { return level; }
        set
        {
            if (level != value)
            {
                level = value;
                if (Event_LevelChanged != null)
                {
                    Event_LevelChanged(this);
                }
            }
        }
    }

    public HeroData HeroData
    {
        get { return DataManager.GetHeroData((int)Id); }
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

    /// <summary>
    /// Moves the hero from its storage's list to the new storage's list (either may be null), each
    /// through the storage's setter so that its holders hear of it.
    /// </summary>
    public void SetState(HeroState newState, IHeroStorage newStorage)
    {
        if (heroStorage != null)
        {
            heroStorage.SetHerosToList(heroStorage.Heros.Where(h => h != this).ToList());
        }
        heroStorage = newStorage;
        if (newStorage != null)
        {
            newStorage.SetHerosToList(new List<Hero>(newStorage.Heros) { this });
        }
        state = newState;
        if (Event_StateChanged != null)
        {
            Event_StateChanged(this);
        }
    }

    public string SpriteNameText
    {
        get { return "hero_" + (int)Id; }
    }

    public int TrainWisdom;
    public int TrainLeadership;
    public int TrainForce;
    /// <summary>
    /// The hero's stars.
    /// </summary>
    public int ELevel;

    /// <summary>
    /// A hero of another side (an enemy's or another player's), not one of the player's.
    /// </summary>
    public Hero(HeroId id, int level, bool isEnemy) : this(id)
    {
        Level = level;
    }

    public Action<Hero> Event_Lose;
}
