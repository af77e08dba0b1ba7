using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The heroes page: the gained heroes, a tap on one opens its details. Its outline sprites, one a
/// quality (1 to 4), also frame the workshop's items.
/// </summary>
public class HeroUI : BaseUI
{
    public UISprite[] outlineSpriteList = new UISprite[4];
    public UILabel herosLabel;

    void Start()
    {
        UISystem.Instance.heroUI = this;
        for (int i = 0; i < outlineSpriteList.Length; i++)
        {
            outlineSpriteList[i].spriteName = "outline_quality_" + (i + 1);
        }
        pageGameObject.SetActive(false);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            herosLabel.text = string.Join(", ", GainedHeros().Select(h => h.NameText).ToArray());
        }
    }

    /// <summary>
    /// A tap on a gained hero: the details page shows the gained heroes from that one.
    /// </summary>
    public void HeroOnClick(HeroId id)
    {
        List<Hero> heros = GainedHeros();
        Hero hero = heros.Find(h => h.Id == id);
        if (hero == null)
        {
            return;
        }
        UISystem.Instance.heroDetailUI.SetContent(heros, hero);
        UISystem.Instance.heroDetailUI.SetPageVisible(true);
    }

    private static List<Hero> GainedHeros()
    {
        return GameSystem.Heros.Values.Where(h => h.Gained).ToList();
    }
}
