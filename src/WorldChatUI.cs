using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat page: its rows (each an agent hosting a row of the message's kind, taken from the
/// page's pool) and the player the next message goes to.
/// </summary>
public class WorldChatUI : BaseUI
{
    public ChatAgentItem[] chatAgentItems;
    public UILabel chatTargetLabel;
    /// <summary>
    /// Holds the rows not in use.
    /// </summary>
    public Transform recycle;

    private List<CommonChatItem> recycledChatItems = new List<CommonChatItem>();

    public int ChatToUid { get; private set; }

    void Start()
    {
        UISystem.Instance.worldChatUI = this;
        pageGameObject.SetActive(false);
    }

    public void SetToPageShowState()
    {
        SetPageVisible(true);
    }

    /// <summary>
    /// The next message goes to that player.
    /// </summary>
    public void PrepareChatToPlayer(int uid, string platformId, string name, int iconId, int vip)
    {
        ChatToUid = uid;
        chatTargetLabel.text = string.Format(LocalizationTool.GetText("chat_to_"), name);
    }

    /// <summary>
    /// A row of that kind under the parent: one not in use, else a new one.
    /// </summary>
    public CommonChatItem GetAvailableChatItem(ChatType chatType, Transform parent)
    {
        CommonChatItem item = recycledChatItems.Find(i => i.Kind == chatType);
        if (item != null)
        {
            recycledChatItems.Remove(item);
            item.transform.parent = parent;
            item.gameObject.SetActive(true);
            return item;
        }
        GameObject prefab = Resources.Load("Prefab/CommonChatItem") as GameObject;
        item = NGUITools.AddChild(parent.gameObject, prefab).GetComponent<CommonChatItem>();
        item.Kind = chatType;
        return item;
    }

    public void RecycleChatItem(CommonChatItem item)
    {
        item.gameObject.SetActive(false);
        item.transform.parent = recycle;
        recycledChatItems.Add(item);
    }
}
