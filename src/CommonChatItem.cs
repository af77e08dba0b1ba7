using UnityEngine;

/// <summary>
/// A chat row of one kind (ChatType): the sender's name and the message; the player's own rows
/// show no name.
/// </summary>
public class CommonChatItem : MonoBehaviour
{
    public UISprite bubbleSprite;
    public UILabel nameLabel;
    public UILabel contentLabel;

    private ChatType kind;
    /// <summary>
    /// The kind of message the row was built for.
    /// </summary>
    public ChatType Kind
    {
        get { return kind; }
        set
        {
            kind = value;
            bubbleSprite.spriteName = "chat_bubble_" + value;
            nameLabel.gameObject.SetActive(value == ChatType.world || value == ChatType.family);
        }
    }

    private CommonChatData commonChatData;
    public CommonChatData CommonChatData
    {
        get { return commonChatData; }
        set
        {
            commonChatData = value;
            nameLabel.text = value.name;
            contentLabel.text = value.content;
        }
    }
}
