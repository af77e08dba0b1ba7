using SLGSanGuo.DataClass;

/// <summary>
/// One skill of a hero; the skill at index i unlocks at the hero level the global settings give for i.
/// </summary>
public class HeroSkill
{
    public SkillData skillData;

    private Hero hero;
    private int index;

    public HeroSkill(Hero hero, int index, SkillData skillData)
    {
        this.hero = hero;
        this.index = index;
        this.skillData = skillData;
    }

    public bool IsLocked
    {
        get { return hero.Level < Constant.TranslateSkillIndexToUnlockedLevel(index); }
    }
}
