/*
 * Keeps one pooled chat row per chat message. Setting CommonChatData rewrites the type of the
 * local player's own world or family messages to the myWorld or myFamily variant, changing the
 * passed object itself. The current row is kept only if its type matches; otherwise it goes back
 * to worldChatUI's pool and a row of the needed type is taken under root.
 */
using UnityEngine;

public class ChatAgentItem : MonoBehaviour 
{
	public Transform root;
	private CommonChatData commonChatData;
	
	public CommonChatData CommonChatData 
	{
		get { return commonChatData; }
		set 
		{
			commonChatData = value;
			GetAppropriateChatItem();
		}
	}

	private CommonChatItem commonChatItem;

	public CommonChatItem CommonChatItem
	{
		get { return commonChatItem; }
	}

	// Change world chat item to myword chat item if need
	private void GetAppropriateChatItem()
	{
		if (commonChatData.uid != Player.UID) {
			// Do nothing
		}
		else if (commonChatData.chatType == ChatType.world) {
			commonChatData.chatType = ChatType.myWorld;
		}
		else if (commonChatData.chatType == ChatType.family) {
			commonChatData.chatType = ChatType.myFamily;
		}
		// A held row that has no data is recycled as well.
		if (commonChatItem != null) {
			if (commonChatItem.CommonChatData != null) {
				if (commonChatItem.CommonChatData.chatType != commonChatData.chatType) {
					DropUnusedChatItem();
				}
			}
			else {
				DropUnusedChatItem();
			}
		}
		if (commonChatItem == null) {
			commonChatItem = RequestNewChatItem();
		}
		commonChatItem.CommonChatData = commonChatData;
	}
	
	private void DropUnusedChatItem()
	{
		UISystem.Instance.worldChatUI.RecycleChatItem(commonChatItem);
		commonChatItem = null;
	}

	private CommonChatItem RequestNewChatItem()
	{		
		return UISystem.Instance.worldChatUI.GetAvailableChatItem(commonChatData.chatType, root);
	}
}
