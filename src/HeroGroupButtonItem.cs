using UnityEngine;

/// <summary>
/// The button of one hero preset slot (prefab Prefab/HeroGroupButtonItem): its name; a tap shows
/// the slot.
/// </summary>
public class HeroGroupButtonItem : MonoBehaviour
{
    public UIButtonStateEx button;
    public UILabel nameLabel;

    private int index;

    /// <summary>
    /// The slot; it also gives the slot its default name until a saved one is set.
    /// </summary>
    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            if (index < Constant.MAX_HERO_GROUP_COUNT)
            {
                HeroGroupName = string.Format(LocalizationTool.GetText("default_hero_group_name_"), index + 1);
            }
            else
            {
                HeroGroupName = string.Format(LocalizationTool.GetText("default_building_hero_group_name_"), index + 1 - Constant.MAX_HERO_GROUP_COUNT);
            }
        }
    }

    public string HeroGroupName
    {
        get { return nameLabel.text; }
        set { nameLabel.text = value; }
    }

    public void ButtonOnClick()
    {
        UISystem.Instance.heroGroupUI.SwitchToHeroGroup(index);
    }
}
