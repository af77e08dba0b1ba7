/*
 * Shows an exchange activity page. Making it visible requests the exchange list, and the JSON
 * reply is parsed into ActivityExchangeData records. Those records are bound to pooled
 * ActivityExchangeItem rows in a grid, kept in a used list and a recycled list. Surplus rows are
 * parked under the recycle transform and reused before any new prefab instance is made. Init must
 * run before the first reply, because it loads the prefab that new rows are cloned from.
 */
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 兑换活动
/// </summary>
public class ExchangeUI : BaseUI
{
    public UILabel descriptionLabel;
    public UIGrid grid;
    public UIScrollView scrollView;
    public Transform recycle;
    
    /// <summary>
    /// Set by MarkAsNeedRequestData and cleared only after a successful reply, so a failed reply
    /// leaves it true.
    /// </summary>
    private bool needRequestData = false;
    private GameObject activityExchangeItemPrefab;
    /// <summary>
    /// Holds the records from the last successful reply; it is cleared and refilled on each one.
    /// </summary>
    private List<ActivityExchangeData> mExchengeDataList = new List<ActivityExchangeData>();
    /// <summary>
    /// Row i of this list displays record i of the current data list.
    /// </summary>
    private List<ActivityExchangeItem> mUsedExchangeItemList = new List<ActivityExchangeItem>();
    private List<ActivityExchangeItem> mRecycledExchangeItemList = new List<ActivityExchangeItem>();
    
    void Start()
    {
        UISystem.Instance.exchangeUI = this;
        // Start registers this instance with UISystem and hides the page until it is shown.
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        activityExchangeItemPrefab = Resources.Load("Prefab/ActivityExchangeItem") as GameObject;
        MarkAsNeedRequestData();
    }
    
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        if (visible)
        {
            // The flag is set just before the check, so every show sends a fresh request.
            MarkAsNeedRequestData();
            if (needRequestData)
            {
                RequestActivityExchangeDatas();
            }
        }
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    public void MarkAsNeedRequestData()
    {
        needRequestData = true;
    }
    
    public void CloseOnClick()
    {
        SetPageVisible(false);
    }

    /// <summary>
    /// When the player flag says the activity is closed, shows a dialog with no buttons, hides the
    /// page and returns false. Otherwise it returns true with no side effects.
    /// </summary>
    public bool CheckIfExchangeActivityOpen()
    {
        if (!Player.IsExchangeActivityOpen)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("exchange_activity_close"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
            SetPageVisible(false);
            return false;
        }
        else
        {
            return true;
        }
    }
    
    private void RequestActivityExchangeDatas()
    {
        NetworkManager.RequestActivityExchangeDatas(RequestActivityExchangeDatasCallback);
    }
    
    private void RequestActivityExchangeDatasCallback(JsonObject data)
    {
        // A non-OK code only logs, leaving the records, the rows and the request flag unchanged.
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RequestActivityExchangeDatasCallback --------------- with code:{0} data:{1}", code, data));
        
        if (NetworkManager.CODE_OK == code)
        {
            JsonArray swaps = data["data"] as JsonArray;
            mExchengeDataList.Clear();
            
            for (int i = 0; i < swaps.Count; i++)
            {
                JsonObject item = swaps[i] as JsonObject;
                ActivityExchangeData activityExchangeData = new ActivityExchangeData();
                activityExchangeData.exchangeId = System.Convert.ToInt32(item["swapid"]);
                // srcdata and reward each hold parallel type, id and num arrays, where one index
                // across the three describes one entry. Source index 0 is always read, and index 1
                // only when the type array has more than one element. Rewards read index 0 only.
                JsonArray srcdataType = (item["srcdata"] as JsonObject)["type"] as JsonArray;
                JsonArray srcdataId = (item["srcdata"] as JsonObject)["id"] as JsonArray;
                JsonArray srcdataNum = (item["srcdata"] as JsonObject)["num"] as JsonArray;
                activityExchangeData.sourceType1 = System.Convert.ToInt32(srcdataType[0]);
                activityExchangeData.sourceId1 = System.Convert.ToInt32(srcdataId[0]);
                activityExchangeData.sourceNum1 = System.Convert.ToInt32(srcdataNum[0]);
                if (srcdataType.Count > 1)
                {
                    activityExchangeData.sourceType2 = System.Convert.ToInt32(srcdataType[1]);
                    activityExchangeData.sourceId2 = System.Convert.ToInt32(srcdataId[1]);
                    activityExchangeData.sourceNum2 = System.Convert.ToInt32(srcdataNum[1]);
                }
                JsonArray rewardType = (item["reward"] as JsonObject)["type"] as JsonArray;
                JsonArray rewardId = (item["reward"] as JsonObject)["id"] as JsonArray;
                JsonArray rewardNum = (item["reward"] as JsonObject)["num"] as JsonArray;
                activityExchangeData.rewardType = System.Convert.ToInt32(rewardType[0]);
                activityExchangeData.rewardId = System.Convert.ToInt32(rewardId[0]);
                activityExchangeData.rewardNum = System.Convert.ToInt32(rewardNum[0]);
                activityExchangeData.maxExchangeCount = System.Convert.ToInt32(item["smax"]);
                activityExchangeData.exchangeCount = System.Convert.ToInt32(item["snum"]);
                activityExchangeData.name = System.Convert.ToString(item["title"]);
                mExchengeDataList.Add(activityExchangeData);
            }
            RefreshList(mExchengeDataList);
            
            needRequestData = false;
        }
    }
    
    private void RefreshList(List<ActivityExchangeData> whichList)
    {
        if (whichList != null)
        {
            // The row count is matched to the record count first. With 5 records and 3 rows in use
            // the difference is 2, so two rows are added; with 2 records and 3 rows it is -1, so
            // one is recycled. Afterwards the used list is exactly as long as the records, which
            // keeps the indexing below in range.
            int detaCount = whichList.Count - mUsedExchangeItemList.Count;
            if (detaCount > 0)
            {
                for (int i = 0; i < detaCount; i++)
                {
                    AddNewActivityExchangeItem();
                }
            }
            else
            {
                for (int i = 0; i < -detaCount; i++)
                {
                    RecycleUnusedActivityExchangeItem();
                }
            }
            
            for (int i = 0; i < whichList.Count; i++)
            {
                mUsedExchangeItemList[i].Reset(whichList[i]);
            }
            
            // Rows have been reparented and rebound, so the grid is laid out again and the scroll
            // view returns to its start.
            grid.Reposition();
            scrollView.ResetPosition();
        }
    }
    
    private void AddNewActivityExchangeItem()
    {
        // Takes the last parked row and moves it back under the grid. A new prefab child is
        // created only when nothing is parked.
        if (mRecycledExchangeItemList.Count > 0)
        {
            ActivityExchangeItem item = mRecycledExchangeItemList[mRecycledExchangeItemList.Count - 1];
            mUsedExchangeItemList.Add(item);
            item.transform.parent = grid.transform;
            mRecycledExchangeItemList.RemoveAt(mRecycledExchangeItemList.Count - 1);
        }
        else
        {
            GameObject itemGo = NGUITools.AddChild(grid.gameObject, activityExchangeItemPrefab);
            ActivityExchangeItem item = itemGo.GetComponent<ActivityExchangeItem>();
            mUsedExchangeItemList.Add(item);
        }
    }
    
    private void RecycleUnusedActivityExchangeItem()
    {
        // Removes the last used row so lower rows keep their order; with no rows in use it does
        // nothing.
        if (mUsedExchangeItemList.Count > 0)
        {
            ActivityExchangeItem item = mUsedExchangeItemList[mUsedExchangeItemList.Count - 1];
            mRecycledExchangeItemList.Add(item);
            item.transform.parent = recycle;
            mUsedExchangeItemList.RemoveAt(mUsedExchangeItemList.Count - 1);
        }
    }
}
