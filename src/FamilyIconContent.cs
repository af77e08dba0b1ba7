using UnityEngine;

/// <summary>
/// A clan's emblem: an icon in an outline, or (icon id 999999) a typed character in it.
/// </summary>
public class FamilyIconContent : MonoBehaviour
{
    public UISprite iconSprite;
    public UISprite outlineSprite;
    public UILabel iconLabel;

    public void Reset(int iconId, int outlineId, string iconString)
    {
        bool typed = iconId == 999999;
        iconSprite.gameObject.SetActive(!typed);
        iconLabel.gameObject.SetActive(typed);
        iconSprite.spriteName = "family_icon_" + iconId;
        iconLabel.text = iconString;
        outlineSprite.spriteName = "family_icon_outline_" + outlineId;
    }
}
