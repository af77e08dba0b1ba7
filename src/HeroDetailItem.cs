using UnityEngine;

/// <summary>
/// One page of the hero detail screen (prefab Prefab/HeroDetailItem): the hero's name and level; the
/// shown hero's level-up plays the page's effect.
/// </summary>
public class HeroDetailItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel levelLabel;

    private Hero hero;

    public Hero Hero
    {
        get { return hero; }
        set
        {
            if (hero != null)
            {
                hero.Event_LevelChanged -= OnHeroLevelUp;
            }
            hero = value;
            hero.Event_LevelChanged += OnHeroLevelUp;
            ShowLevel();
            nameLabel.text = hero.NameText;
        }
    }

    private void ShowLevel()
    {
        levelLabel.text = string.Format(TextManager.GetText("hero_level"), hero.Level);
    }

    private void OnHeroLevelUp(Hero levelUpHero)
    {
        ShowLevel();
        UISystem.Instance.heroDetailUI.HeroLevelUpAnimation();
    }
}
