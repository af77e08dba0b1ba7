/*
 * Runs a shop gated by city level: each trader data entry whose level has been reached gets one
 * ExclusiveShopItem row, added once per ID. Init fills rows up to the current city level and
 * subscribes to city-level, buy-count, refresh-count and diamond events. It then draws the labels
 * once; after that they are redrawn through those events. Buying and resetting the buy count go
 * through NetworkManager, and their callbacks write the server's balances and counts into Player.
 * Rows are drawn from a pool of parked items under the recycle transform before new prefab clones
 * are made.
 */
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 城池专属商店
/// </summary>
public class ExclusiveShopUI : BaseUI
{
    public UILabel remainingBuyCountLabel;
    public UILabel remainingRefreshCountLabel;
    public UILabel remainingRefreshCostLabel;
	public LadyHelperItem ladyHelperItem;
	public UIScrollView scrollView;
    public UIGrid grid;
    public Transform recycle;
    
    private GameObject mExclusiveShopItemPrefab;
    private List<ExclusiveShopItem> mUsedItemList = new List<ExclusiveShopItem>();
    private List<ExclusiveShopItem> mRecycleItemList = new List<ExclusiveShopItem>();
    /// <summary>
    /// Records which trader IDs already have a row, so a level change or repeated fill never adds a
    /// duplicate. It also decides whether BuyShopItem sends a request. Only key presence is
    /// checked; the value is always true.
    /// </summary>
    private Dictionary<int, bool> mExistTraderDataIdDict = new Dictionary<int, bool>();
    

    void Start()
    {
        UISystem.Instance.exclusiveShopUI = this;
        // Init creates rows from this prefab, so it has to be loaded before Init runs.
        mExclusiveShopItemPrefab = Resources.Load("Prefab/ExclusiveShopItem") as GameObject;
        pageGameObject.SetActive(false);
    }
    
    public void Init()
    {
        AddNewItemsForCityLevel(City.CityLevel, true);
        City.Instance.Event_LevelChanged += AddNewItemWhenCityLevelChanged;
        Player.Instance.Event_TraderBuyCountChanged += UpdateBuyCountLabel;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateRefreshCountLabel;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateRefreshCost;
        Player.Instance.Event_TraderRefreshCountChanged += UpdateRefreshCostColor;
        // A diamond count change only recolors the cost label; the cost text itself follows
        // refresh-count events.
        GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += ((resource) => { UpdateRefreshCostColor();});

        // Draws every label once, since the subscriptions above only react to later changes.
        UpdateBuyCountLabel();
        UpdateRefreshCountLabel();
        UpdateRefreshCost();
        UpdateRefreshCostColor();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // Rows may have been added while the page was hidden, so the grid is laid out again
            // each time it is shown.
            grid.Reposition();
        }
    }

    /// <summary>
    /// With isItemBelowLevelIncluded true, every entry up to cityLevel qualifies; with false, only
    /// entries at exactly that level. For a city at level 3, Init adds levels 1 to 3, and a later
    /// change to 4 adds only level 4 entries.
    /// </summary>
    private void AddNewItemsForCityLevel(int cityLevel, bool isItemBelowLevelIncluded = false)
    {
        foreach (KeyValuePair<int, TraderData> kvp in DataManager.GetTraderDatas().dict)
        {
            bool isTheSameLevel;
            if (isItemBelowLevelIncluded)
            {
                isTheSameLevel = kvp.Value.Level <= cityLevel;
            }
            else
            {
                isTheSameLevel = kvp.Value.Level == cityLevel;
            }
            
            if (isTheSameLevel && !mExistTraderDataIdDict.ContainsKey(kvp.Value.ID))
            {
                ExclusiveShopItem item = GetAvailableItem();
                item.Reset(kvp.Value);
                mExistTraderDataIdDict.Add(kvp.Value.ID, true);
                item.ShowDiscount();
            }
        }
    }

    private ExclusiveShopItem GetAvailableItem()
    {
        ExclusiveShopItem item = null;
        // Reuses the first parked row and moves it back under the grid. A new prefab child is
        // cloned only when nothing is parked. Either way the row joins the used list.
        if (mRecycleItemList.Count > 0)
        {
            item = mRecycleItemList[0];
            mRecycleItemList.RemoveAt(0);
            item.transform.parent = grid.transform;
            mUsedItemList.Add(item);
        }
        else
        {
            GameObject itemGo = NGUITools.AddChild(grid.gameObject, mExclusiveShopItemPrefab);
            item = itemGo.GetComponent<ExclusiveShopItem>();
            mUsedItemList.Add(item);
        }
        return item;
    }
    
    private void RecycleItem(ExclusiveShopItem item)
    {
        if (item != null && mUsedItemList.Remove(item))
        {
            mRecycleItemList.Add(item);
            item.transform.parent = recycle;
        }
    }
    
    private void AddNewItemWhenCityLevelChanged()
    {
        AddNewItemsForCityLevel(City.CityLevel);
    }
    
    public void ResetBuyCountOnCLick()
    {
        // While buys remain below the maximum, a Yes/No dialog asks first and resetting happens
        // only on confirm. Once all buys are used, it resets at once.
        if (Player.TraderBuyCount < Constant.TRADER_BUY_MAX)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("trader_buy_count_not_exhausted"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, (bool confirmed) =>
            {
                if (confirmed)
                {
                    ResetBuyCount();
                }
            }, null, string.Empty, string.Empty, true);
        }
        else
        {
            ResetBuyCount();
        }
    }
    
    private void ResetBuyCount()
    {
        // The request is sent only if YuanBao covers the reset cost; otherwise nothing happens and
        // no message is shown.
        if (Player.YuanBao >= Player.TraderResetCost)
        {
            NetworkManager.ResetTraderBuyCount(ResetBuyCountCallback);
        }
    }
    
    public void ResetBuyCountCallback(JsonObject data)
    {
        int code = System.Convert.ToInt32(data ["code"]);
        Debug.Log(string.Format("ResetBuyCountCallback --------------- with code:{0} data:{1}", code, data));
        
        if (NetworkManager.CODE_OK == code)
        {
            // The server's values replace the local ones instead of being adjusted locally.
            Player.YuanBao = System.Convert.ToInt32(data["leftDiamond"]);
            Player.TraderResetCount = System.Convert.ToInt32(data["nTraderReset"]);
            Player.TraderBuyCount = System.Convert.ToInt32(data["nTraderBuy"]);
			ladyHelperItem.Say(WordsType.refresh);
        }
    }
	
	public void BuyShopItem(int traderDataId)
    {
        // Only IDs that have a row can be bought; any other ID logs a warning and sends nothing.
        if (mExistTraderDataIdDict.ContainsKey(traderDataId))
        {
            NetworkManager.BuyExclusiveShopItem(traderDataId, BuyShopItemCallback);
        }
        else
        {
            Debug.LogWarning(">>>> BuyShopItem : this id is not used : " + traderDataId);
        }
    }
    
    public void BuyShopItemCallback(JsonObject data)
    {
        int code = System.Convert.ToInt32(data ["code"]);
        Debug.Log(string.Format("BuyShopItemCallback --------------- with code:{0} data:{1}", code, data));
        
        if (NetworkManager.CODE_OK == code)
        {
            // Rewards from the reply are granted before the balance and buy count are overwritten.
            ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true);
            Player.YuanBao = System.Convert.ToInt32(data["leftDiamond"]);
            Player.TraderBuyCount = System.Convert.ToInt32(data["nTraderBuy"]);
			ladyHelperItem.Say(WordsType.buy);
        }
    }
    
    public void UpdateBuyCountLabel()
    {
        // Shows the maximum minus the buys used, so a maximum of 10 with 3 bought shows 7.
        remainingBuyCountLabel.text = string.Format(LocalizationTool.GetText("remain_buy_count_"), (Constant.TRADER_BUY_MAX - Player.TraderBuyCount));
    }
    
    public void UpdateRefreshCountLabel()
    {
        remainingRefreshCountLabel.text = string.Format(LocalizationTool.GetText("remain_refresh_count_"), Player.TraderResetCount);
    }
    
    public void UpdateRefreshCost()
    {
        remainingRefreshCostLabel.text = Player.TraderResetCost.ToString();
    }

    public void UpdateRefreshCostColor()
    {
        // Uses the first color when the reset cost exceeds the YuanBao balance and the second
        // otherwise. An equal balance counts as affordable.
        if (Player.TraderResetCost > Player.YuanBao)
        {
            remainingRefreshCostLabel.color = Constant.ColorByteToFloat(255, 58, 0, 255);
        }
        else
        {
            remainingRefreshCostLabel.color = Constant.ColorByteToFloat(255, 222, 36, 255);
        }
    }
    
    public void CloseOnClick()
    {
        SetPageVisible(false);
    }
}
