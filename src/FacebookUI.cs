/*
 * Runs a Facebook activity page with three panels: account activation, friend invitations and
 * share tasks with rewards. Showing the page first loads or reuses the activity atlas bundle.
 * AfterLoadAtlas then shows the page and asks the server for share-task data. Its callback sets
 * the bound flag, invite progress and the task progress and state tables held by Facebook, builds
 * the share items, and lets CheckBind pick a panel. The string-taking public methods at the end
 * receive the results of the AndroidInterfaces Facebook calls and pass them to NetworkManager.
 * Init must run before the page is used, and leaving the queue unloads the atlas.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

public class FacebookUI : BaseUI, IDynamicUIRes
{
    /// <summary>
    /// Page sprites that draw from the bundle's activity atlas; SetSpriteAtlas assigns them and
    /// Sprites exposes the same array.
    /// </summary>
    public UISprite[] activityAtlasSprites;

    public GameObject facebookActivate;
    public GameObject inviteFriend;
    public GameObject shareReward;

    /// <summary>
    /// Fixed reward slots on the activation panel; Init fills one slot per reward and hides the
    /// rest.
    /// </summary>
    public MailAttachmentItem[] fbActivateRewardList;
    public UITable fbActivateRewardTable;

    public GameObject inviteLoading;
    public GameObject inviteLoaded;
    /// <summary>
    /// Pooled rows that wrapContent reuses while scrolling; rows beyond the friend count are parked
    /// under recycleTransform.
    /// </summary>
    public InviteFriendItem[] inviteFriendItems;
    public GameObject itemContainer;
    public UIWrapContent wrapContent;
    public UIScrollView scrollView;
    public Transform recycleTransform;
    public UIToggle selectAllCheckbox;

    public UILabel inviteRewardLabel;
    public UILabel inviteProgressLabel;
    public UISlider inviteSlider;
    public GameObject gainInviteSucceedRewardActivate;
    public GameObject gainInviteSucceedRewardInActivate;

    public UITable shareRewardTable;

    /// <summary>
    /// Friends from the latest friend list; each JsonObject gets a "selected" key here, so a row
    /// recycled by the wrap content can restore its state.
    /// </summary>
    private List<JsonObject> invitableFriends = new List<JsonObject>(20);
    /// <summary>
    /// The chosen friends, holding the same objects as invitableFriends; only this list feeds
    /// ButtonSendInvitationOnClick.
    /// </summary>
    private List<JsonObject> selectedFriends = new List<JsonObject>(20);
    /// <summary>
    /// Set while a friend list request is pending, so reopening the invite tab does not send a
    /// second one; cleared by GetInvitableFriendsCallback or by a failed login.
    /// </summary>
    private bool isRequestingFriendList = false;
    /// <summary>
    /// This flag and the next one force the selection of rows that the wrap content initializes
    /// after select-all is toggled, until a single row is changed by hand.
    /// </summary>
    private bool isSelectAllWorking = false;
    private bool isUnSelectAllWorking = false;

    /// <summary>
    /// Comes from the server's share-task data (an "FBaccount" key) or from a successful bind, and
    /// gates both tabs.
    /// </summary>
    private bool isBinded = false;
    /// <summary>
    /// Cached user name sent with the bind, share-data and invite-reward requests.
    /// </summary>
    private string username = string.Empty;

    private int inviteNumber = 0;
    private bool isInviteRewardGained = false;

    private GameObject shareTaskItemPrefab;
    /// <summary>
    /// Share items keyed by task ID, so repeated refreshes update the existing items instead of
    /// adding new ones.
    /// </summary>
    private Dictionary<int, FBShareTaskItem> shareTaskItems = new Dictionary<int, FBShareTaskItem>();
    /// <summary>
    /// Work queued until a Facebook login succeeds; LoginCallback runs it once and then clears it.
    /// </summary>
    private Action afterLoginAction;

    private UIAtlas activityAtlas;

    private AssetBundle assetBundle;
    public AssetBundle AssetBundle
    {
        get { return assetBundle; }
        set { assetBundle = value; }
    }

    public UISprite[] Sprites { get { return activityAtlasSprites; } }

    /// <summary>
    /// These three keep the last SetPageVisible arguments, so AfterLoadAtlas can pass them to the
    /// base class after an asynchronous bundle load.
    /// </summary>
    private bool visible;
    private int popStackCount;
    private int changeVisibleCount;

    /// <summary>
    /// Registers the page with UISystem and starts it hidden; the quit-queue handler unloads the
    /// atlas whenever that event fires.
    /// </summary>
    private void Start()
    {
        UISystem.Instance.facebookUI = this;
        pageGameObject.SetActive(false);
        Event_QuitQueue += HandleThisQuitQueue;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // With the feature off nothing is wired up: no prefab, no wrap handler and no row events.
        if (!Constant.ENABLE_FACEBOOK)
        {
            return;
        }

        shareTaskItemPrefab = Resources.Load<GameObject>("Prefab/FBShareTaskItem");
        wrapContent.onInitializeItem += InitializeItem;

        RegisterAllItemEvent();
        username = PlayerProfile.LoadCachedUserName();
        FBTaskDatas fbTaskDatas = DataManager.GetFBTaskDatas();

        FBTaskData activateReward = null;
        // The first task with this condition supplies the activation rewards; if none matches, the
        // slots keep their prefab state.
        foreach (FBTaskData fbTaskData in fbTaskDatas.list)
        {
            if (fbTaskData.Condition == 10)
            {
                activateReward = fbTaskData;
                break;
            }
        }

        if (activateReward != null)
        {
            int count = 0;
            // The id, type and count lists are read in parallel by position. For example, two
            // rewards and four slots show slots 0 and 1 and hide slots 2 and 3.
            foreach (int rewardID in activateReward.RewardIdList)
            {
                fbActivateRewardList[count].gameObject.SetActive(true);
                fbActivateRewardList[count].Reset(activateReward.RewardIdList[count], (ItemType)activateReward.RewardTypeList[count], activateReward.RewardCountList[count], true);
                count = count + 1;
            }

            for (; count < fbActivateRewardList.Length; count++)
            {
                fbActivateRewardList[count].gameObject.SetActive(false);
            }

            fbActivateRewardTable.Reposition();
        }

        inviteRewardLabel.text = Constant.FB_INVITE_REWARD_AP.ToString();
    }

    /// <summary>
    /// Showing the page waits for the atlas, because the base call is made in AfterLoadAtlas.
    /// Hiding goes straight to the base class.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        this.visible = visible;
        this.popStackCount = popStackCount;
        this.changeVisibleCount = changeVisibleCount;

        if (visible)
        {
            LoadAtlas();
        }
        else
        {
            base.SetPageVisible(visible, popStackCount, changeVisibleCount);       
        }
    }

    /// <summary>
    /// Reached at once when the bundle is already held, or from BundleRequestFinished. The data
    /// request follows the base call, so its callback finds the page already shown.
    /// </summary>
    private void AfterLoadAtlas()
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        NetworkManager.FBGetShareTaskData(username, FBGetShareTaskDataCallback);
    }

    private void HandleThisQuitQueue(BaseUI page)
    {
        UnLoadAtlas();
    }

    /// <summary>
    /// Only Kind 0 tasks become share items. New tasks get an item and a click handler; existing
    /// items only refresh their reward. The table is repositioned afterwards so new items are laid
    /// out.
    /// </summary>
    private void RefreshShareTaskItem()
    {
        FBTaskDatas fbTaskDatas = DataManager.GetFBTaskDatas();
        foreach (FBTaskData fbTaskData in fbTaskDatas.dict.Values)
        {
            if (fbTaskData.Kind == 0)
            {
                if (!shareTaskItems.ContainsKey(fbTaskData.ID))
                {
                    FBShareTaskItem instance = AddShareTaskItem();
                    instance.name = string.Format("FBShareTaskItem_{0:D2}", fbTaskData.ID);
                    instance.FBTaskData = fbTaskData;
                    shareTaskItems.Add(fbTaskData.ID, instance);
                    instance.Event_OnClick += ItemOnClick;
                    if (activityAtlas != null)
                    {
                        foreach (var sprite in instance.DynamicSprites)
                        {
                            sprite.atlas = activityAtlas;
                        }
                    }
                }
                else
                {
                    shareTaskItems[fbTaskData.ID].RefreshReward();
                }
            }
        }

        shareRewardTable.Reposition();
        RefreshShareTaskItemAtlas();
    }

    /// <summary>
    /// Instantiates the prefab under the share table. A missing MailAttachmentItem in the first
    /// reward slot is logged, and the item is still returned.
    /// </summary>
    private FBShareTaskItem AddShareTaskItem()
    {
        FBShareTaskItem instance = NGUITools.AddChild(shareRewardTable.gameObject, shareTaskItemPrefab).GetComponent<FBShareTaskItem>();
        MailAttachmentItem rewardItem = instance.rewards[0].GetComponentInChildren<MailAttachmentItem>();
        if (rewardItem == null)
        {
            Debug.LogError("FBShareTaskItem create MailAttachmentItem=> null");
        }
        return instance;
    }

    /// <summary>
    /// 刷新图片
    /// </summary>
    public void RefreshShareTaskItemAtlas()
    {
        foreach (FBShareTaskItem value in shareTaskItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (var sprite in value.DynamicSprites)
                {
                    sprite.atlas = activityAtlas;
                }
            }
        }
    }

    /// <summary>
    /// SharingTaskData is set before any branch so ShareCallback and the reward callback know which
    /// task they answer. A missing entry or state 0 opens the share dialog, state 1 claims the
    /// reward, and any other state does nothing.
    /// </summary>
    public void ItemOnClick(FBShareTaskItem item)
    {
        Facebook.SharingTaskData = item.FBTaskData;
        bool canShare = !Facebook.ShareTaskStateDict.ContainsKey(item.FBTaskData.ID) || Facebook.ShareTaskStateDict[item.FBTaskData.ID] == 0;

        if (canShare)
        {
            string title = TextManager.GetText("fb_share_title");
            // The text key is built from the condition; for example, Condition 3 reads
            // "fb_share_description_3".
            string description = TextManager.GetText(string.Format("fb_share_description_{0}", item.FBTaskData.Condition));

            AndroidInterfaces.CallFacebookShare(title, description);
        }
        else if (Facebook.ShareTaskStateDict[item.FBTaskData.ID] == 1)
        {
            NetworkManager.FBGetShareTaskReward(Facebook.SharingTaskData.ID
                , Facebook.SharingTaskData.Kind
                , FBGetShareTaskRewardCallback);
        }

    }

    /// <summary>
    /// A bound account hides activation and opens the invite tab, which may start a friend list
    /// request. An unbound one sees only the activation panel.
    /// </summary>
    private void CheckBind()
    {
        if (isBinded)
        {
            facebookActivate.SetActive(false);
            TabInviteFriendOnClick();
        }
        else
        {
            facebookActivate.SetActive(true);
            inviteFriend.SetActive(false);
            shareReward.SetActive(false);
        }
    }

    private void ActiveTabInviteFriend(bool active)
    {
        // Looks the tab up by child name on every call; the FG object marks the active tab and the
        // BG object the inactive one.
        GameObject tab = pageGameObject.transform.FindChild("Tab_InviteFriend").gameObject;
        GameObject FG = tab.transform.FindChild("TabBattleInfoFG").gameObject;
        GameObject BG = tab.transform.FindChild("TabBattleInfoBG").gameObject;
        FG.SetActive(active);
        BG.SetActive(!active);
    }

    private void ActiveTabShareBonus(bool active)
    {
        GameObject tab = pageGameObject.transform.FindChild("Tab_ShareBonus").gameObject;
        GameObject FG = tab.transform.FindChild("TabBattleInfoFG").gameObject;
        GameObject BG = tab.transform.FindChild("TabBattleInfoBG").gameObject;
        FG.SetActive(active);
        BG.SetActive(!active);
    }

    /// <summary>
    /// Does nothing until the account is bound. Each opening requests the list again unless one is
    /// pending. If not logged in, login comes first and the request waits in afterLoginAction.
    /// </summary>
    public void TabInviteFriendOnClick()
    {
        if (isBinded)
        {
            inviteFriend.SetActive(true);
            shareReward.SetActive(false);
            ActiveTabInviteFriend(true);
            ActiveTabShareBonus(false);
            if (!isRequestingFriendList)
            {
                isRequestingFriendList = true;
                inviteLoading.SetActive(true);
                inviteLoaded.SetActive(false);
                if (AndroidInterfaces.CallIsFacebookLogin())
                {
                    AndroidInterfaces.CallFacebookGetInvitableFriends();
                }
                else
                {
                    this.afterLoginAction = AndroidInterfaces.CallFacebookGetInvitableFriends;
                    AndroidInterfaces.CallFacebookLogin();
                }
            }
        }
    }

    public void TabShareBonusOnClick()
    {
        if (isBinded)
        {
            inviteFriend.SetActive(false);
            shareReward.SetActive(true);
            ActiveTabInviteFriend(false);
            ActiveTabShareBonus(true);

        }
    }

    public void ButtonActivateFacebookOnClick()
    {
        // Clears any queued friend request, so a plain activation login only binds the account in
        // LoginCallback.
        this.afterLoginAction = null;
        AndroidInterfaces.CallFacebookLogin();
    }

    public void ButtonCloseOnClick()
    {
        SetPageVisible(false);
    }

    public void ButtonGainInviteRewardOnClick()
    {
        // The button only acts while its active variant is shown, which FBInviteRewardButtonUpdate
        // allows only when the daily count is reached and the reward is not yet gained.
        if (gainInviteSucceedRewardActivate.activeSelf)
        {
            NetworkManager.FBGetInviteReward(username, FBGetInviteSucceedRewardCallback);
        }
    }

    /// <summary>
    /// Joins the selected friend ids with commas, so ids a and b give "a,b" and an empty selection
    /// gives an empty string. The sent count returns through SendInvitationCallback.
    /// </summary>
    public void ButtonSendInvitationOnClick()
    {
        string[] allFriends = new string[this.selectedFriends.Count];
        int index = 0;
        foreach (var friendData in this.selectedFriends)
        {
            Debug.Log(friendData["name"]);
            Debug.Log(friendData["id"]);
            allFriends[index] = friendData["id"].ToString();
            index++;
        }
        Debug.Log("All Friends Count: " + allFriends.Length);
        string friendsString = string.Join(",", allFriends);
        Debug.Log("All Friends : " + friendsString);

        AndroidInterfaces.CallFacebookSendInvitation(TextManager.GetText("fb_invitation_title")
            , TextManager.GetText("fb_invitation_message")
            , friendsString);
    }


    private void InitializeItem(GameObject itemObj, int wrapIndex, int realIndex)
    {
        // The wrap content counts from 0 downwards (minIndex 1 - count, maxIndex 0), so -realIndex
        // is the friend's position. For example, 5 friends give realIndex 0 to -4, which map to
        // friends 0 to 4. Indices outside that range leave the row untouched.
        if (-realIndex >= 0 && -realIndex < this.invitableFriends.Count)
        {
            InviteFriendItem item = itemObj.GetComponent<InviteFriendItem>();
            item.FriendData = this.invitableFriends[-realIndex];
            if (isSelectAllWorking)
            {
                item.Selected = true;
            }
            else if (isUnSelectAllWorking)
            {
                item.Selected = false;
            }
            else
            {
                item.Selected = (bool)item.FriendData["selected"];
            }
        }
    }

    /// <summary>
    /// Ignores rows that are inactive in the hierarchy or have no data yet. A change by hand ends
    /// the select-all forcing, so later rows read their own flags. The Contains checks keep
    /// selectedFriends free of duplicates.
    /// </summary>
    private void InviteFriendItemSelectChanged(InviteFriendItem item, bool selected)
    {
        if (item.gameObject.activeInHierarchy && item.FriendData != null)
        {
            this.isSelectAllWorking = false;
            this.isUnSelectAllWorking = false;
            item.FriendData["selected"] = selected;
            if (selected && !selectedFriends.Contains(item.FriendData))
            {
                selectedFriends.Add(item.FriendData);
            }
            else if (!selected && selectedFriends.Contains(item.FriendData))
            {
                selectedFriends.Remove(item.FriendData);
            }
        }
    }

    /// <summary>
    /// The row handlers are removed while every row is set, so the per-row handler does not rebuild
    /// the list piece by piece. The data flags and selectedFriends are then set for all friends at
    /// once, including rows that are not shown.
    /// </summary>
    public void SelectAllValueChanged()
    {
        if (selectAllCheckbox.value)
        {
            this.isSelectAllWorking = true;
            this.isUnSelectAllWorking = false;
        }
        else
        {
            this.isSelectAllWorking = false;
            this.isUnSelectAllWorking = true;
        }

        UnRegisterAllItemEvent();
        SetAllItemSelect(selectAllCheckbox.value);

        foreach (JsonObject data in this.invitableFriends)
        {
            data["selected"] = selectAllCheckbox.value;
        }

        if (selectAllCheckbox.value)
        {
            this.selectedFriends.Clear();
            this.selectedFriends.AddRange(this.invitableFriends);
        }
        else
        {
            this.selectedFriends.Clear();
        }
        RegisterAllItemEvent();
    }

    /// <summary>
    /// Subscribed once in Init, then removed and re-added only around SelectAllValueChanged, so
    /// each row holds one subscription.
    /// </summary>
    private void RegisterAllItemEvent()
    {
        foreach (InviteFriendItem item in inviteFriendItems)
        {
            item.Event_SelectChanged += InviteFriendItemSelectChanged;
        }
    }

    private void UnRegisterAllItemEvent()
    {
        foreach (InviteFriendItem item in inviteFriendItems)
        {
            item.Event_SelectChanged -= InviteFriendItemSelectChanged;
        }
    }

    private void SetAllItemSelect(bool selected)
    {
        foreach (InviteFriendItem item in inviteFriendItems)
        {
            item.Selected = selected;
        }
    }

    /// <summary>
    /// On success the page switches panels through CheckBind; a reward in the reply is shown in a
    /// dialog. Other codes leave the page unchanged.
    /// </summary>
    private void FBAccountBindCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FBAccountBindCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            this.isBinded = true;
            CheckBind();

            if (data.ContainsKey("reward"))
            {
                JsonObject rewardData = data["reward"] as JsonObject;
                UISystem.ShowRewardDialog(LocalizationTool.GetText("receive")
                , LocalizationTool.GetText("confirm")
                , ItemHelper.ReceiveItems(rewardData)
                , false, String.Empty, null, null);
            }
        }
    }

    /// <summary>
    /// The claim button turns on only when the reward is not yet gained and the count has reached
    /// the daily maximum. For example, with a maximum of 5, a count of 5 activates it and a count
    /// of 4 does not.
    /// </summary>
    private void FBInviteRewardButtonUpdate(bool gained, int inviteCount)
    {
        if (gained)
        {
            inviteProgressLabel.text = TextManager.GetText("fb_invite_reward_gained");
            gainInviteSucceedRewardActivate.SetActive(false);
            gainInviteSucceedRewardInActivate.SetActive(true);
        }
        else
        {
            inviteProgressLabel.text = string.Format(TextManager.GetText("fb_invite_reward_progress")
                , inviteCount, Constant.maxInviteNumberPerDay);
            bool arrived = inviteCount >= Constant.maxInviteNumberPerDay;

            gainInviteSucceedRewardActivate.SetActive(arrived);
            gainInviteSucceedRewardInActivate.SetActive(!arrived);
        }
    }

    /// <summary>
    /// The "FBaccount" key decides binding. "dailyInvite" drives the slider and button: 3 of 5
    /// gives 0.6. "condition" and "shareTask" update the shared tables in place, so IDs absent from
    /// the reply keep their old values. CheckBind runs last, so for a bound account every
    /// successful fetch reopens the invite tab.
    /// </summary>
    private void FBGetShareTaskDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FBGetShareTaskDataCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject msgData = (JsonObject)data["msg"];
            isBinded = msgData.ContainsKey("FBaccount");

            JsonObject dailyInviteJsonObj = (JsonObject)msgData["dailyInvite"];
            int dailyInvite = Convert.ToInt32(dailyInviteJsonObj["count"]);
            bool dailyInviteRewardGained = Convert.ToBoolean(dailyInviteJsonObj["flag"]);
            inviteSlider.value = dailyInvite * 1.0f / Constant.maxInviteNumberPerDay;
            FBInviteRewardButtonUpdate(dailyInviteRewardGained, dailyInvite);

            JsonArray conditionJsonArray = (JsonArray)msgData["condition"];
            foreach (JsonObject conditionData in conditionJsonArray)
            {
                int condition = Convert.ToInt32(conditionData["conditionid"]);
                int progress = Convert.ToInt32(conditionData["count"]);
                if (Facebook.ShareTaskProgressDict.ContainsKey(condition))
                {
                    Facebook.ShareTaskProgressDict[condition] = progress;
                }
                else
                {
                    Facebook.ShareTaskProgressDict.Add(condition, progress);
                }
            }

            JsonArray shareTaskArray = (JsonArray)msgData["shareTask"];
            foreach (JsonObject taskData in shareTaskArray)
            {
                int taskID = Convert.ToInt32(taskData["taskid"]);
                int state = Convert.ToInt32(taskData["flag"]);
                if (Facebook.ShareTaskStateDict.ContainsKey(taskID))
                {
                    Facebook.ShareTaskStateDict[taskID] = state;
                }
                else
                {
                    Facebook.ShareTaskStateDict.Add(taskID, state);
                }
            }

            RefreshShareTaskItem();
            CheckBind();
        }
    }

    /// <summary>
    /// Shows the new count at once, then fetches the full data, which rewrites the label and
    /// updates the slider and claim button.
    /// </summary>
    private void FBInviteFriendCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FBInviteFriendCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject msgData = (JsonObject)data["msg"];
            int count = Convert.ToInt32(msgData["count"]);

            inviteProgressLabel.text = string.Format(TextManager.GetText("fb_invite_reward_progress")
                , count, Constant.maxInviteNumberPerDay);
            NetworkManager.FBGetShareTaskData(username, FBGetShareTaskDataCallback);
        }
    }

    /// <summary>
    /// State 1 makes the task's next click claim the reward. The pending task is cleared, and the
    /// progress comes from the top-level conditionid and count of the reply.
    /// </summary>
    private void FBShareTaskCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FBShareTaskCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            Facebook.ShareTaskStateDict[Facebook.SharingTaskData.ID] = 1;
            if (shareTaskItems.ContainsKey(Facebook.SharingTaskData.ID))
            {
                shareTaskItems[Facebook.SharingTaskData.ID].RefreshButtonState();
            }
            Facebook.SharingTaskData = null;

            int conditionid = Convert.ToInt32(data["conditionid"]);
            int count = Convert.ToInt32(data["count"]);
            if (Facebook.ShareTaskProgressDict.ContainsKey(conditionid))
            {
                Facebook.ShareTaskProgressDict[conditionid] = count;
            }
            else
            {
               Facebook.ShareTaskProgressDict.Add(conditionid, count);
            }

            RefreshShareTaskItem();
        }
    }

    private void FBGetShareTaskRewardCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FBGetShareTaskRewardCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The task is marked 2 only when the reply carries a reward, so ItemOnClick stops
            // acting on it. Otherwise the task stays claimable.
            if (data.ContainsKey("reward"))
            {
                JsonObject rewardData = data["reward"] as JsonObject;
                UISystem.ShowRewardDialog(LocalizationTool.GetText("receive")
                , LocalizationTool.GetText("confirm")
                , ItemHelper.ReceiveItems(rewardData)
                , false, String.Empty, null, null);
                Facebook.ShareTaskStateDict[Facebook.SharingTaskData.ID] = 2;
                shareTaskItems[Facebook.SharingTaskData.ID].RefreshButtonState();
                Facebook.SharingTaskData = null;
            }
        }

    }

    /// <summary>
    /// Takes the new AP value from the server, shows the gained amount, and fetches the data again
    /// so the claim button turns off.
    /// </summary>
    private void FBGetInviteSucceedRewardCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FBGetInviteSucceedRewardCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            Player.APFloat = Convert.ToSingle(data["apValue"]);
            int amount = Convert.ToInt32(data["fbInviteReward"]);
            UISystem.DisplayResourceChanged(new ResourceAgentForAP(), amount);

            NetworkManager.FBGetShareTaskData(username, FBGetShareTaskDataCallback);
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    ////////////// Unity Interface //////////////////////////////////////////////////////////// 
    ///////////////////////////////////////////////////////////////////////////////////////////

    public void LoginCallback(string loginData)
    {
        // The literal "failed" means failure. Anything else is parsed as JSON with an "id" and a
        // "data" array whose entries hold the inviter under "from"; those inviter IDs go with the
        // bind request.
        Debug.Log("LoginResult : " + loginData);
        if (!loginData.Equals("failed"))
        {
            JsonObject loginDataDict = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(loginData);
            JsonArray invitersData = (JsonArray)loginDataDict["data"];
            String facebookID = loginDataDict["id"].ToString();
            String[] inviterIDs = new String[invitersData.Count];
            int index = 0;
            foreach (JsonObject data in invitersData)
            {
                JsonObject inviter = (JsonObject)data["from"];
                inviterIDs[index] = inviter["id"].ToString();
                index++;
            }
            Debug.Log(string.Format("FBAccountBind username : {0} facebookID : {1} inviter : {2}", this.username, facebookID, string.Join(",", inviterIDs)));
            NetworkManager.FBAccountBind(this.username, facebookID, inviterIDs, FBAccountBindCallback);

            // The queued work runs right after the bind request is sent, not after its reply
            // arrives.
            if (this.afterLoginAction != null)
            {
                this.afterLoginAction();
                this.afterLoginAction = null;
            }
        }
        else
        {
            // The queued friend request is dropped and the loading view ends, so the invite tab
            // can ask again.
            this.afterLoginAction = null;
            isRequestingFriendList = false;
            inviteLoading.SetActive(false);
        }
    }

    /// <summary>
    /// A successful share is reported only while a task is pending. Any other result just refreshes
    /// the items.
    /// </summary>
    public void ShareCallback(string result)
    {
        Debug.Log("Facebook shared:" + result);
        if (result.Equals("succeed"))
        {
            if (Facebook.SharingTaskData != null)
            {
                NetworkManager.FBCompleteShareTask(Facebook.SharingTaskData.ID, Facebook.SharingTaskData.Kind, FBShareTaskCallback);
            }
        }
        else
        {
            RefreshShareTaskItem();
        }
    }

    public void GetInvitableFriendsCallback(string jsonString)
    {
        Debug.Log("-------");
        Debug.Log(jsonString);
        Debug.Log("-------");

        try
        {
            // The lists are cleared and the loading view ends before parsing, so a parse failure
            // leaves an empty list and lets the tab ask again.
            this.invitableFriends.Clear();
            this.selectedFriends.Clear();

            inviteLoading.SetActive(false);
            inviteLoaded.SetActive(true);
            isRequestingFriendList = false;
            if (!string.IsNullOrEmpty(jsonString))
            {
                JsonObject data = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(jsonString);
                Debug.Log(data.ToString());
                JsonArray friends = (JsonArray)data["data"];
                // Fewer friends than pooled rows: the surplus rows move under the recycle
                // transform so the wrap content lays out only as many rows as there is data, and
                // the rows an earlier, shorter list parked come back for the others. Otherwise
                // every parked row is returned to the container.
                if (friends.Count < inviteFriendItems.Length)
                {
                    for (int i = 0; i < friends.Count; i++)
                    {
                        if (inviteFriendItems[i].transform.parent == this.recycleTransform)
                        {
                            inviteFriendItems[i].transform.parent = itemContainer.transform;
                        }
                    }
                    for (int i = friends.Count; i < inviteFriendItems.Length; i++)
                    {
                        inviteFriendItems[i].transform.parent = recycleTransform;
                    }
                }
                else
                {
                    foreach (InviteFriendItem item in inviteFriendItems)
                    {
                        if (item.transform.parent == this.recycleTransform)
                        {
                            item.transform.parent = itemContainer.transform;
                        }
                    }
                }
                // Each friend starts unselected, which matches the cleared selectedFriends list.
                foreach (JsonObject friend in friends)
                {
                    friend["selected"] = false;
                    this.invitableFriends.Add(friend);
                }
            }
            else
            {
                // An empty reply parks every row, leaving nothing to scroll.
                foreach (InviteFriendItem item in inviteFriendItems)
                {
                    if (item.transform.parent != this.recycleTransform)
                    {
                        item.transform.parent = recycleTransform;
                    }
                }
            }

            scrollView.ResetPosition();
            // Sets the index range for -realIndex in InitializeItem; for example, 12 friends give
            // minIndex -11 and maxIndex 0.
            wrapContent.minIndex = 1 - invitableFriends.Count;
            wrapContent.maxIndex = 0;
            wrapContent.SortBaseOnScrollMovementAppropriately();

        }
        catch (Exception e)
        {
            UISystem.ShowDialog(e.ToString());
        }
    }

    /// <summary>
    /// The platform passes the sent count as text; int.Parse throws if it is not a number.
    /// </summary>
    public void SendInvitationCallback(string inviteNumber)
    {
        NetworkManager.FBInviteFriend(int.Parse(inviteNumber), FBInviteFriendCallback);
    }

    /// <summary>
    /// A held bundle is reused and the show continues at once; otherwise the load finishes in
    /// BundleRequestFinished.
    /// </summary>
    public void LoadAtlas(bool justLoad = false)
    {
        if (AssetBundle == null)
        {
            ArtResManager.LoadAtlasRes(ArtResManager.Activity_Res_Path,
                BundleRequestFinished);
        }
        else
        {
            AfterLoadAtlas();
        }
    }

    /// <summary>
    /// Keeps the bundle while the page is in the queue, so that openings meanwhile skip the
    /// request; UnLoadAtlas releases it and the next opening loads it again.
    /// </summary>
    private void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        // Keeps the bundle, takes the UIAtlas from its "Activity" prefab, applies it to the page
        // sprites, and then continues showing the page.
        AssetBundle = recieveBundle;

        GameObject prefab = assetBundle.Load("Activity",
            typeof(GameObject)) as GameObject;
        activityAtlas = prefab.GetComponent<UIAtlas>();
        SetSpriteAtlas(activityAtlas);

        AfterLoadAtlas();
    }

    public void UnLoadAtlas()
    {
        // The page's and the share items' sprites are detached before the bundle is unloaded,
        // so none keeps a reference to the unloaded atlas.
        SetSpriteAtlas(null);
        foreach (FBShareTaskItem item in shareTaskItems.Values)
        {
            foreach (var sprite in item.DynamicSprites)
            {
                sprite.atlas = null;
            }
        }

        // After this, AssetBundle is null, so the next SetPageVisible(true) requests the bundle
        // again.
        if (AssetBundle != null)
        {
            ArtResManager.UnloadAtlasRes(ArtResManager.Activity_Res_Path,
                AssetBundle, true);
            AssetBundle = null;
        }
        if (activityAtlas != null)
        {
            activityAtlas = null;
        }
    }

    /// <summary>
    /// Passing null detaches every page sprite, as UnLoadAtlas does.
    /// </summary>
    public void SetSpriteAtlas(UIAtlas atlas)
    {
        foreach (UISprite sprite in Sprites)
        {
            sprite.atlas = atlas;
        }
    }

}
