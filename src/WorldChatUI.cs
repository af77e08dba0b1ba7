using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// The chat page: the typed text goes to the player chosen, else to everyone; each message the
/// game server pushes shows in a row (an agent hosting a row of the message's kind, taken from
/// the page's pool), the newest at the end.
/// </summary>
public class WorldChatUI : BaseUI
{
    public ChatAgentItem[] chatAgentItems;
    public UILabel chatTargetLabel;
    public UIInput chatInput;
    /// <summary>
    /// Holds the rows not in use.
    /// </summary>
    public Transform recycle;

    private List<CommonChatItem> recycledChatItems = new List<CommonChatItem>();
    private List<CommonChatData> messages = new List<CommonChatData>();

    public int ChatToUid { get; private set; }

    void Start()
    {
        UISystem.Instance.worldChatUI = this;
        pageGameObject.SetActive(false);
        NetworkManager.OnPush("onChat", ReceiveChat);
    }

    /// <summary>
    /// An empty text is not sent; a sent one leaves the input.
    /// </summary>
    public void ButtonSendOnClick()
    {
        string content = chatInput.value.Trim();
        if (content.Length == 0)
        {
            return;
        }
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.Chat(content, ChatToUid, SendChatFinish);
    }

    private void SendChatFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
        {
            chatInput.value = string.Empty;
        }
    }

    private void ReceiveChat(JsonObject data)
    {
        CommonChatData message = new CommonChatData();
        message.uid = Convert.ToInt32(data["uid"]);
        message.name = Convert.ToString(data["nick"]);
        message.content = Convert.ToString(data["content"]);
        message.chatType = (ChatType)Convert.ToInt32(data["chatType"]);
        messages.Add(message);
        if (messages.Count > chatAgentItems.Length)
        {
            messages.RemoveAt(0);
        }
        for (int i = 0; i < chatAgentItems.Length; i++)
        {
            chatAgentItems[i].gameObject.SetActive(i < messages.Count);
            if (i < messages.Count)
            {
                chatAgentItems[i].CommonChatData = messages[i];
            }
        }
    }

    /// <summary>
    /// Opens the page with everyone as the target.
    /// </summary>
    public void SetToPageShowState()
    {
        ChatToUid = 0;
        chatTargetLabel.text = string.Empty;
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
