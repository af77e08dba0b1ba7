using UnityEngine;

/// <summary>
/// One reward in a list: its icon, name and count; a highlighted one has a frame.
/// </summary>
public class MailAttachmentItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public UILabel countLabel;
    public GameObject highlightFrame;

    public void Reset(int id, ItemType type, int count, bool highlight = false)
    {
        iconSprite.spriteName = ItemHelper.GetItemSpriteName(type, id);
        nameLabel.text = ItemHelper.GetItemName(type, id);
        countLabel.text = "x" + count;
        highlightFrame.SetActive(highlight);
    }
}
