/*
 * Shows the player's mail in a system tab and a battle report tab, with a list page and a detail
 * page. RequestMailListFinish turns the server list into MailData in mailDataList and counts
 * unread mail; RefreshMailList rebuilds the MailItem rows for the current tab, and clicking a row
 * fills the detail page. Confirm either replays a battle or asks the server to mark the mail read,
 * which also claims its attachment, and a claimed system mail leaves the list. Rows and attachment
 * items are pooled under recycle and reused before new prefabs are made. A claim-all run walks the
 * rows from last to first, one request at a time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJson;

public class MailUI : BaseUI
{
    /// <summary>
    /// System and BattleInfo match the mail type codes 1 and 2 that RefreshMailList filters on;
    /// None lets SwitchTab act, since it skips a tab equal to the current one.
    /// </summary>
    public enum MailTab
    {
        None = -1,
        System = 1,
        BattleInfo = 2
    }

    #region 事件
    /// <summary>
    /// Raised with true when unread mail is found and with false once the count reaches zero or
    /// below; it may be null, so callers check it first.
    /// </summary>
    public Action<bool> Event_HasUnreadMail;
    #endregion

    #region UI定义
    public GameObject mailListPage;
    public GameObject mailDetailPage;
    public GameObject noMailContent;

    public static MailUI instance;

    public GameObject tabSystem;
    public GameObject tabBattleInfo;

    public UITable mailTable;
    public UIScrollView mailListScrollView;

    public UILabel mailTitleLabel;

    public UILabel mailContentLabel;
    public UIScrollView mailContentScrollView;
    public BoxCollider2D mailContentDragCollider;

    public UILabel confirmButtonLabel;

    public GameObject attachmentRegion;
    public UIGrid attachmentGrid;

    public GameObject hasGot;
    public Transform recycle;
    public ArrowIndicatorItem arrowIndicatorItem;
    public HasGotVFX hasGotVFX;
    public UIScrollView attachmentScrollView;

    GameObject mailItemPrefab;
    GameObject mailAttachmentItemPrefab;
    #endregion

    #region 参数
    private int unreadCount;
    public int UnreadCount
    {
        get { return unreadCount; }
        set { unreadCount = value; }
    }

    /// <summary>
    /// Attachment items now on the detail page; the queue holds the ones taken off it, ready for
    /// reuse.
    /// </summary>
    private List<MailAttachmentItem> attachmentItemList = new List<MailAttachmentItem>(4);
    private Queue<MailAttachmentItem> recycledMailAttachmentItemQueue = new Queue<MailAttachmentItem>(4);

    /// <summary>
    /// Rows on the list page in the order they were added; the claim-all run indexes into this
    /// list.
    /// </summary>
    private List<MailItem> mailItemList = new List<MailItem>(10);
    private Queue<MailItem> recycledMailItemQueue = new Queue<MailItem>(10);

    /// <summary>
    /// Mail kept from the last server list for both tabs; claimed system mail with an attachment is
    /// left out or removed.
    /// </summary>
    private List<MailData> mailDataList = new List<MailData>(10);
    private bool dataDirty = true;
    private MailTab currentTab = MailTab.None;
    /// <summary>
    /// The row whose detail is open or whose request is pending; server callbacks act on it, and it
    /// is cleared when the list is rebuilt or a claimed system mail is removed.
    /// </summary>
    private MailItem currentMailItem;
    public bool showPkLog = false;
    /// <summary>
    /// Index into mailItemList during a claim-all run, counting down to 0; the flag below blocks
    /// row clicks, list rebuilds and a second run while it is set.
    /// </summary>
    private int readAllAttachmentMailIndex = 0;
    private bool isReadingAllAttachmentMail = false;

    public bool DataDirty
    {
        get { return dataDirty; }
        set { dataDirty = value; }
    }
    #endregion

    void Awake()
    {
    }

    /// <summary>
    /// Registers with UISystem, hides the page, loads each prefab only if not yet loaded, and
    /// builds the system tab; setting currentTab to None first makes SwitchTab rebuild even when
    /// System is already current.
    /// </summary>
    void Start()
    {
        UISystem.Instance.mailUI = this;

        pageGameObject.SetActive(false);
        if (null == mailItemPrefab)
        {
            mailItemPrefab = Resources.Load("Prefab/MailItem") as GameObject;
        }
        if (null == mailAttachmentItemPrefab)
        {
            mailAttachmentItemPrefab = Resources.Load("Prefab/MailAttachmentItem") as GameObject;
        }
        currentTab = MailTab.None;
        SwitchTab(MailTab.System);
    }

    /// <summary>
    /// Until this runs, the table does not use the custom sort and the VFX events reach no handler
    /// here; calling it twice adds the handlers twice.
    /// </summary>
    public void Init()
    {
        hasGotVFX.OnFinished += OnHasGotAnimationFinished;
        hasGotVFX.OnBufferTimeFinished += OnHasGotAnimationBufferTimeFinished;
        mailTable.sorting = UITable.Sorting.Custom;
        mailTable.onCustomSort = SortMailByTimeAndRead;
    }

    /// <summary>
    /// Opening shows the list page and requests fresh mail, and the rows are rebuilt when
    /// RequestMailListFinish replies. currentTab is set to System without a rebuild, so a system
    /// tab click before the reply does nothing.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if (visible)
        {
            currentTab = MailTab.System;
            SwitchPage(true);
            NetworkManager.RequestMailList(RequestMailListFinish);
        }
    }

    public void SwitchPage(bool showMailList)
    {
        mailListPage.SetActive(showMailList);
        mailDetailPage.SetActive(!showMailList);

        if (!showMailList)
        {
            this.attachmentGrid.Reposition();
        }
    }

    /// <summary>
    /// Returns at once for the tab already shown; any value other than the two tabs only sets
    /// currentTab and leaves the rows as they were.
    /// </summary>
    public void SwitchTab(MailTab tab)
    {
        if (tab == currentTab)
        {
            return;
        }

        currentTab = tab;

        switch (tab)
        {
            case MailTab.System:
                tabSystem.SetActive(true);
                tabBattleInfo.SetActive(false);
                RefreshMailList(tab);
                break;
            case MailTab.BattleInfo:
                tabSystem.SetActive(false);
                tabBattleInfo.SetActive(true);
                RefreshMailList(tab);
                break;
        }
    }

    /// <summary>
    /// Skipped during a claim-all run, which indexes mailItemList and would lose its place if the
    /// rows were rebuilt.
    /// </summary>
    public void RefreshMailList(MailTab tab)
    {
        if (this.isReadingAllAttachmentMail)
        {
            return;
        }
        int count = 0;
        currentMailItem = null;

        RemoveAllMailItems();

        foreach (MailData mailData in mailDataList)
        {
            // Type 1 rows go to the system tab and type 2 rows to battle reports; mail of any
            // other type shows in neither.
            if ((mailData.type == 1 && tab == MailTab.System) || (mailData.type == 2 && tab == MailTab.BattleInfo))
            {

                MailItem item = AddMailItem();
                item.MailData = mailData;
                // Removing before adding keeps a reused row from calling MailItemOnClick twice per
                // click.
                item.Event_OnClick -= MailItemOnClick;
                item.Event_OnClick += MailItemOnClick;
                count++;
            }
        }

        if (mailItemList.Count <= 0)
        {
            noMailContent.SetActive(true);
        }
        else
        {
            noMailContent.SetActive(false);
        }

        mailTable.Reposition();
        mailListScrollView.ResetPosition();
    }

    /// <summary>
    /// Reuses a parked row when one exists and moves it back under the table, otherwise
    /// instantiates the prefab there; either way the row is appended to mailItemList.
    /// </summary>
    public MailItem AddMailItem()
    {
        MailItem item;

        if (recycledMailItemQueue.Count > 0)
        {
            item = recycledMailItemQueue.Dequeue();
            item.transform.parent = mailTable.transform;
        }
        else
        {
            GameObject itemObject = NGUITools.AddChild(mailTable.gameObject, mailItemPrefab);
            item = itemObject.GetComponent<MailItem>();
        }

        mailItemList.Add(item);
        return item;
    }

    /// <summary>
    /// Parks every row under recycle in list order and empties the list; no row is destroyed.
    /// </summary>
    public void RemoveAllMailItems()
    {
        foreach (MailItem item in mailItemList)
        {
            recycledMailItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        mailItemList.Clear();
    }

    /// <summary>
    /// The break right after Remove is needed, because continuing a foreach over a changed List
    /// would throw; an item not in the list is ignored.
    /// </summary>
    public void RemoveMailItem(MailItem removedItem)
    {
        foreach (MailItem item in mailItemList)
        {
            if (item == removedItem)
            {
                recycledMailItemQueue.Enqueue(item);
                item.transform.parent = recycle;
                mailItemList.Remove(item);
                mailListScrollView.ResetPosition();
                break;
            }
        }
    }

    /// <summary>
    /// Lays out the detail page from one MailData. With an attachment the content panel and its
    /// drag collider shrink to height 290 centred at y -45, leaving room for the reward row;
    /// without one they use 460 at -120. Reads mailRewards["type"] whenever hasAttachment is set,
    /// so attachment mail must carry a reward object.
    /// </summary>
    public void RefreshMailDetail(MailData mailData)
    {
        this.mailTitleLabel.text = mailData.title;
        this.attachmentScrollView.ResetPosition();


        if (mailData.hasAttachment)
        {
            attachmentRegion.SetActive(true);
            // Arrows are shown only when there are more than 4 rewards, i.e. more than fit in
            // view.
            if ((mailData.mailRewards["type"] as JsonArray).Count > 4)
            {
                arrowIndicatorItem.UpdateArrow(true, true);
            }
            else
            {
                arrowIndicatorItem.UpdateArrow(false, false);
            }

            Vector4 region = mailContentScrollView.GetComponent<UIPanel>().baseClipRegion;
            region.y = -45;
            region.w = 290;
            mailContentScrollView.GetComponent<UIPanel>().baseClipRegion = region;
            Vector2 colliderCenter = mailContentDragCollider.center;
            colliderCenter.y = -45;
            mailContentDragCollider.center = colliderCenter;
            Vector2 colliderSize = mailContentDragCollider.size;
            colliderSize.y = 290;
            mailContentDragCollider.size = colliderSize;
        }
        else
        {
            attachmentRegion.SetActive(false);
            Vector4 region = mailContentScrollView.GetComponent<UIPanel>().baseClipRegion;
            region.y = -120;
            region.w = 460;
            mailContentScrollView.GetComponent<UIPanel>().baseClipRegion = region;
            Vector2 colliderCenter = mailContentDragCollider.center;
            colliderCenter.y = -120;
            mailContentDragCollider.center = colliderCenter;
            Vector2 colliderSize = mailContentDragCollider.size;
            colliderSize.y = 460;
            mailContentDragCollider.size = colliderSize;
        }

        this.mailContentLabel.text = mailData.content;
        this.mailContentScrollView.ResetPosition();

        RemoveAllAttachmentItems();


        // The three arrays are read by the same index, so id and num need at least as many entries
        // as type; for example type [1,2] with id [10,20] and num [5,1] gives two items.
        if (mailData.mailRewards != null && mailData.mailRewards.ContainsKey("type"))
        {
            JsonArray type = mailData.mailRewards["type"] as JsonArray;
            JsonArray id = mailData.mailRewards["id"] as JsonArray;
            JsonArray num = mailData.mailRewards["num"] as JsonArray;

            for (int i = 0; i < type.Count; i++)
            {
                MailAttachmentItem attachmentItem = AddAttachmentItem();
                attachmentItem.Reset(Convert.ToInt32(id[i]), (ItemType)Convert.ToInt32(type[i]), Convert.ToInt32(num[i]), false);
            }
            this.attachmentGrid.Reposition();
        }

        // Button text by priority: an unclaimed attachment gives gain, then a battle report gives
        // replay, otherwise confirm; ConfirmButtonOnClick branches in the same order.
        if (!mailData.read && mailData.hasAttachment)
        {
            this.confirmButtonLabel.text = LocalizationTool.GetText("gain");
        }
        else if (mailData.type == 2)
        {
            this.confirmButtonLabel.text = LocalizationTool.GetText("replay_pkLog");
        }
        else
        {
            this.confirmButtonLabel.text = LocalizationTool.GetText("confirm");
        }

        if (mailData.read && mailData.hasAttachment)
        {
            hasGot.SetActive(true);
        }
        else
        {
            hasGot.SetActive(false);
        }
    }

    public MailAttachmentItem AddAttachmentItem()
    {
        MailAttachmentItem item;
        if (recycledMailAttachmentItemQueue.Count > 0)
        {
            item = recycledMailAttachmentItemQueue.Dequeue();
            item.transform.parent = attachmentGrid.transform;
        }
        else
        {
            GameObject itemObject = NGUITools.AddChild(attachmentGrid.gameObject, mailAttachmentItemPrefab);
            item = itemObject.GetComponent<MailAttachmentItem>();
        }

        attachmentItemList.Add(item);
        return item;
    }

    public void RemoveAllAttachmentItems()
    {
        foreach (MailAttachmentItem item in attachmentItemList)
        {
            recycledMailAttachmentItemQueue.Enqueue(item);
            item.transform.parent = recycle;
        }
        attachmentItemList.Clear();
    }
    #region Url回调

    /// <summary>
    /// On OK, replaces mailDataList with the reply and recounts unread mail over every entry,
    /// including ones not kept; a non-OK code leaves the list and count unchanged.
    /// </summary>
    public void RequestMailListFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RequestMailListFinish --------------- with code:{0} data:{1}",
        code,
        data));

        if (NetworkManager.CODE_OK == code)
        {
            JsonArray mailArray = data["mails"] as JsonArray;
            mailDataList.Clear();

            unreadCount = 0;

            foreach (JsonObject jsonMailData in mailArray)
            {
                MailData mailData = new MailData();
                mailData.Id = Convert.ToInt32(jsonMailData["mid"]);
                mailData.title = jsonMailData["title"].ToString();
                mailData.content = jsonMailData["content"].ToString();
                mailData.from = jsonMailData["from"].ToString();
                mailData.type = Convert.ToInt32(jsonMailData["type"]);
                mailData.begin = Convert.ToInt64(jsonMailData["begin"]);
                // State 2 means read and hasAttach 1 means an attachment; any other value counts
                // as unread or as no attachment.
                mailData.read = Convert.ToInt32(jsonMailData["state"]) == 2;
                mailData.hasAttachment = Convert.ToInt32(jsonMailData["hasAttach"]) == 1;
                // The reward field holds the reward object for attachment mail, and for a battle
                // report without one, the replay log ID.
                if (mailData.hasAttachment)
                {
                    mailData.mailRewards = jsonMailData["reward"] as JsonObject;
                }
                else if (mailData.type == 2)
                {
                    mailData.pkLogId = Convert.ToInt32(jsonMailData["reward"]);
                }

                // Read system mail with an attachment has already been claimed, so it is dropped;
                // read battle reports and other read mail stay.
                if (!(mailData.type == 1 && mailData.hasAttachment && mailData.read))
                {
                    mailDataList.Add(mailData);
                }

                if (!mailData.read)
                {
                    unreadCount++;
                }

            }

            // Only true is raised here; with no unread mail, listeners get no call.
            if (unreadCount > 0 && Event_HasUnreadMail != null)
            {
                Event_HasUnreadMail(true);
            }

            // None first, so SwitchTab rebuilds the rows even when the system tab is already
            // current.
            currentTab = MailTab.None;
            SwitchTab(MailTab.System);

            dataDirty = false;
        }
    }

    /// <summary>
    /// Recounts only mail kept in mailDataList, so the result can be lower than the count from
    /// RequestMailListFinish; the event is raised with the result either way.
    /// </summary>
    public int CheckUnreadMail()
    {
        unreadCount = 0;
        foreach (MailData mailData in mailDataList)
        {
            if (!mailData.read)
            {
                unreadCount++;
            }
        }

        if (Event_HasUnreadMail != null)
        {
            Event_HasUnreadMail(unreadCount > 0);
        }

        return unreadCount;
    }

    /// <summary>
    /// Battle reports replay through PvpReplayFinish, other unread mail is marked read through
    /// ReadMailFinish, which also claims any attachment, and read mail just returns to the list.
    /// </summary>
    public void ConfirmButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (currentMailItem != null)
        {
            //战报情况下直接跳回放
            // An unclaimed attachment goes first: the button offers gain, as RefreshMailDetail set it.
            if (currentMailItem.MailData.type == 2 && (currentMailItem.MailData.read || !currentMailItem.MailData.hasAttachment))
            {
                NetworkManager.PvpReplay(currentMailItem.MailData.pkLogId,
                                        currentMailItem.MailData.Id, 
                                        PvpReplayFinish);
            }
            else if (!currentMailItem.MailData.read) // 邮件状态未读状态 则请求服务器修改为已读
            {
                NetworkManager.ReadMail(currentMailItem.MailData.Id, ReadMailFinish);
            }
            else
            {// 直接关闭
                SwitchPage(true);
            }
        }
        else // 空白邮件详情页
        {
            SwitchPage(true);
        }
    }

    #endregion
    public void CloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // On the detail page, unread mail without an attachment is marked read on close, while
        // unread mail with one returns to the list unclaimed and still unread; on the list page
        // the whole page is hidden.
        if (mailDetailPage.activeSelf)
        {
            if (currentMailItem != null && !currentMailItem.MailData.read && !currentMailItem.MailData.hasAttachment)
            {
                NetworkManager.ReadMail(currentMailItem.MailData.Id, ReadMailFinish);
            }
            else
            {
                SwitchPage(true);
            }
        }
        else
        {
            SetPageVisible(false, 0, 1);
        }
    }
    #region 领取附件邮件  
    /// <summary>
    /// On OK, marks the current mail read, grants any reward in the reply, plays the claim
    /// animation and lowers the unread count by one. A claimed system mail is also taken out of
    /// mailDataList, its row is parked and currentMailItem becomes null.
    /// </summary>
    public void ReadMailFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("ReadMailFinish --------------- with code:{0} data:{1}",
        code,
        data));

        if (NetworkManager.CODE_OK == code)
        {
            currentMailItem.MailData.read = true;
            currentMailItem.RefreshReadState();

            if (data.ContainsKey("reward")) // 有描述道具信息
            {
                JsonObject reward = data["reward"] as JsonObject;

                ItemHelper.ReceiveItems(reward, true, true);   
            }

            if (currentMailItem.MailData.type == 1 && currentMailItem.MailData.hasAttachment)
            {
                mailDataList.Remove(currentMailItem.MailData);
                RemoveMailItem(currentMailItem);
                mailTable.repositionNow = true;
                currentMailItem = null;
            }

            hasGotVFX.PlayAnimation();

            // Each OK reply subtracts one; at a count of 1 it becomes 0 and listeners get false.
            UnreadCount = UnreadCount - 1;

            if (UnreadCount <= 0 && Event_HasUnreadMail != null)
            {
                Event_HasUnreadMail(false);
            }

            if (currentMailItem != null)
            {
                if (currentMailItem.MailData.read && currentMailItem.MailData.hasAttachment)
                {
                    currentMailItem.attachmentIcon.SetActive(false);
                }
            }

        }

        // 一键领取状态下 展现下一封邮件
        // A refused read goes on to the next mail too, so the run always reaches ReadFinish.
        if (this.isReadingAllAttachmentMail)
        {
            // The index counts down, each next read starts after the 0.2 second wait in
            // DelayReadNextMail, and index 0 ends the run.
            if (readAllAttachmentMailIndex > 0)
            {
                readAllAttachmentMailIndex--;
                StartCoroutine(DelayReadNextMail());
            }
            else
            {
                ReadFinish();
            }
        }
    }
    #endregion
    /// <summary>
    /// On OK, marks the report read, hides the mail and city pages, and opens the battle page with
    /// BattleType Invade, iAmAttacker false and the reply passed to FightCallback; a non-OK code
    /// changes nothing.
    /// </summary>
    public void PvpReplayFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("PvpReplayFinish --------------- with code:{0} data:{1}",
        code,
        data));

        if (NetworkManager.CODE_OK == code)
        {
            // Only a report that was unread lowers the unread count below.
            bool wasRead = currentMailItem.MailData.read;
            currentMailItem.MailData.read = true;
            currentMailItem.RefreshReadState();

            SetPageVisible(false, 0, 1);

            UISystem.Instance.cityUI.SetPageVisible(false, 0, 0);
            showPkLog = true;
            BattleManager.iAmAttacker = false;
            UISystem.Instance.preBattleUI.BattleType = BattleType.Invade;
            UISystem.Instance.preBattleUI.FightCallback(data);
            UISystem.Instance.battleUI.SetPageVisible(true, 0, 0);
            if (!wasRead)
            {
                UnreadCount = UnreadCount - 1;
            }
            if (UnreadCount <= 0 && Event_HasUnreadMail != null)
            {
                Event_HasUnreadMail(false);
            }
        }
    }

    #region 打开详情
    public void TabSystemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchTab(MailTab.System);
    }

    public void TabBattleInfoOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SwitchTab(MailTab.BattleInfo);
    }

    /// <summary>
    /// Ignored during a claim-all run, so the run's currentMailItem is not replaced.
    /// </summary>
    public void MailItemOnClick(MailItem item)
    {
        if (this.isReadingAllAttachmentMail)
        {
            return;
        }
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        currentMailItem = item;

        RefreshMailDetail(currentMailItem.MailData);

        SwitchPage(false);
    }

    #endregion

    #region 一键领私信
    public void ButtonReadAllAttachmentMailOnClick()
    {
        //防抖动
        if (!(isReadingAllAttachmentMail))
        {
            if (this.mailItemList.Count > 0)
            {
                isReadingAllAttachmentMail = true;
                // Starting at the last row and going down keeps the indexes still to visit valid
                // when a claimed system row is removed from mailItemList; with no rows only the
                // done dialog shows.
                this.readAllAttachmentMailIndex = mailItemList.Count - 1;
                this.ReadNextAttachmentMail();
            }
            else
            {
                this.ReadFinish();
            }
        }
    }
    #endregion

    #region 领奖环节
    void OnHasGotAnimationFinished()
    {
        hasGot.SetActive(true);
    }

    /// <summary>
    /// Returns to the list only if the animation has stopped when the buffer time ends.
    /// </summary>
    void OnHasGotAnimationBufferTimeFinished()
    {
        if (!(hasGotVFX.IsPlaying))
        {
            SwitchPage(true);
        }
    }
    #endregion

    #region 排序
    //排序方式
    //1.未读优先
    //2.时间新的优先
    int SortMailByTimeAndRead(Transform a, Transform b)
    {
        // Newer time adds 100 and unread adds 1000, so unread always outranks time. Example: an
        // old unread mail scores 1000 against 100 for a new read mail, so the unread one sorts
        // first. Equal times give no bonus, so equal mails compare as 0.
        int priority1 = 0;
        int priority2 = 0;

        long timeA = a.GetComponent<MailItem>().MailData.begin;
        long timeB = b.GetComponent<MailItem>().MailData.begin;
        if (timeA > timeB)
        {
            priority1 += 100;
        }
        else if (timeB > timeA)
        {
            priority2 += 100; 
        }

        bool aRead = a.GetComponent<MailItem>().MailData.read;
        bool bRead = b.GetComponent<MailItem>().MailData.read;

        if (!aRead)
        {
            priority1 += 1000;
        }

        if (!bRead)
        {
            priority2 += 1000;
        }

        // Negated so the higher score sorts first: scores 1000 and 100 give -900, placing a before
        // b.
        return -(priority1 - priority2);
    }

    #endregion

    #region 一键领私信逻辑
    /// <summary>
    /// Needs readAllAttachmentMailIndex to lie inside mailItemList; it sends at most one request,
    /// and ReadMailFinish schedules the next one.
    /// </summary>
    void ReadNextAttachmentMail()
    {

        currentMailItem = mailItemList[readAllAttachmentMailIndex];
        MailData mailData = currentMailItem.MailData;
   

        // Skips mails without an unclaimed attachment downwards. If it reaches index 0 without
        // one, it ends the run and sends nothing.
        while(!mailData.hasAttachment || mailData.read)
        {
            if (readAllAttachmentMailIndex==0)
            {
                ReadFinish();
                break;
            }
            readAllAttachmentMailIndex--;
            currentMailItem = mailItemList[readAllAttachmentMailIndex];
            mailData = currentMailItem.MailData;
        }
        
        // Checked again because the loop can also end through ReadFinish on a mail with nothing to
        // claim.
        if (mailData.hasAttachment && !mailData.read)
        {
            NetworkManager.ReadMail(mailData.Id, ReadMailFinish);
        }
    }

    IEnumerator DelayReadNextMail()
    {
        yield return new WaitForSeconds(0.2f);
        ReadNextAttachmentMail();
    }

    /// <summary>
    /// Ends a run: shows the done dialog, lays out the table again after rows were removed, and
    /// clears the run flag so clicks and refreshes work again.
    /// </summary>
    void ReadFinish()
    {
        //一键领取完毕
        UISystem.ShowDialog(TextManager.GetText("read_all_attachment_mail_done"),
                        string.Empty,
                        ConfirmStyle.Yes,
                        XiaoChanStyle.normal);
        mailTable.Reposition();
        mailListScrollView.ResetPosition();
        isReadingAllAttachmentMail = false;
    }
    #endregion

}

/* 封装广播文字队列 */
public class BroadcastMsg
{
    public string nick;
    public int type;
    public string value1;
    public int value2;
    public float delay;
}
