using UnityEngine;

/// <summary>
/// A player's or NPC's head icon.
/// </summary>
public class HeadIconForScaleItem : MonoBehaviour
{
    public UISprite iconSprite;

    private int headIconId;
    public int HeadIconId
    {
        get { return headIconId; }
        set
        {
            headIconId = value;
            iconSprite.spriteName = "head_icon_" + value;
        }
    }
}
