using UnityEngine;

/// <summary>
/// One page of the hero detail screen (prefab Prefab/HeroDetailItem): the hero's name and level.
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
            hero = value;
            nameLabel.text = hero.NameText;
            levelLabel.text = string.Format(TextManager.GetText("hero_level"), hero.Level);
        }
    }
}
