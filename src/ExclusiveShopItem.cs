/*
 * Shows one exclusive-shop offer built from a TraderData: an icon, a name-and-count title, a price
 * whose color tracks whether diamonds cover it, and an info marker for item types with detail
 * dialogs. Reset binds the offer and a diamond subscription that OnDestroy releases. A click runs
 * purchase checks in order, remaining buy count, enough YuanBao and a hero not already owned,
 * before a confirm dialog calls the shop UI's BuyShopItem with the offer ID.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class ExclusiveShopItem : MonoBehaviour {
    public UILabel titleLabel;
    public UILabel costLabel;
    public UISprite infoSprite;
    public Transform iconRoot;
    public GameObject discount;

    BaseAdaptedItemData mItemData;
    int mCost;
    int mItemCount;
    TraderData mTraderData;
    public TraderData TraderData
    {
        get
        {
            return mTraderData;
        }
    }

    /// <summary>
    /// The handler is removed only when old data exists and added only when new data exists, so
    /// each item holds at most one diamond subscription across repeated Reset calls.
    /// </summary>
    public void Reset(TraderData traderData)
    {
        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }
        mTraderData = traderData;
        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += UpdateCostLabelColor;
        }

        mItemData = ItemHelper.CreateAdaptedItemData(traderData.Goods, (ItemType)traderData.Type);
        mCost = traderData.price;
        mItemCount = traderData.num;

        ItemHelper.GetIconItem(mItemData, iconRoot);
        costLabel.text = mCost.ToString();
        // No space is added, e.g. a name Sword with num 3 gives Swordx3.
        titleLabel.text = mItemData.Name + "x" + mItemCount.ToString();

        //如果有详细信息就显示小叹号
        if (mItemData.ItemType == ItemType.Hero
            || mItemData.ItemType == ItemType.Prop
            || mItemData.ItemType == ItemType.Soldier
            || mItemData.ItemType == ItemType.HeroSoul)
        {
            infoSprite.gameObject.SetActive(true);
        }
        else
        {
            infoSprite.gameObject.SetActive(false);
        }

        UpdateCostLabelColor();
    }

    public void ItemOnClick()
    {
        // Each failed check ends in its own dialog: a used-up buy count offers a paid reset, short
        // YuanBao offers the recharge screen, and an owned hero blocks the purchase.
        if (Constant.TRADER_BUY_MAX > Player.TraderBuyCount)
        {
            if (Player.YuanBao >= mTraderData.price)
            {
                if (mItemData.ItemType == ItemType.Hero)
                {
                    if (GameSystem.Heros[(HeroId)mItemData.ItemId].Gained)
                    {
                        UISystem.ShowDialog(
                            LocalizationTool.GetText("has_gain_this_hero"),
                            string.Empty,
                            ConfirmStyle.Yes,
                            XiaoChanStyle.normal,
                            null,
                            null,
                            string.Empty,
                            string.Empty);
                        return;
                    }
                }

                // A non-empty owned-amount text goes on a new line of the confirm message; both
                // branches buy the same trader ID only when the result is true.
                string ownText = mItemData.GetCurrentOwnText();
                if (string.IsNullOrEmpty(ownText))
                {
                    UISystem.ShowDialog(
                        LocalizationTool.GetText("buy_confirm_content"),
                        LocalizationTool.GetText("buy_confirm_title"),
                        ConfirmStyle.Yes,
                        XiaoChanStyle.normal,
                        (result) =>
                        {
                            if (result)
                            {
                                UISystem.Instance.exclusiveShopUI.BuyShopItem(mTraderData.ID);
                            }
                        });
                }
                else
                {
                    UISystem.ShowDialog(
                        LocalizationTool.GetText("buy_confirm_content") + "\n" + ownText,
                        LocalizationTool.GetText("buy_confirm_title"),
                        ConfirmStyle.Yes,
                        XiaoChanStyle.normal,
                        (result) =>
                        {
                            if (result)
                            {
                                UISystem.Instance.exclusiveShopUI.BuyShopItem(mTraderData.ID);
                            }
                        });
                }
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty);
            }
        }
        else
        {
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("not_enough_buy_count"), Player.TraderResetCost), null, ConfirmStyle.YesNo, XiaoChanStyle.naughty, (result) =>
            {
                if (result)
                {
                    UISystem.Instance.exclusiveShopUI.ResetBuyCountOnCLick();
                }
            });
        }
    }

    public void InfoOnClick()
    {

        mItemData.ShowInfoDialog();
    }

    void OnDestroy()
    {
        // A destroyed item leaves the diamond event it joined in Reset.
        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }
    }

    /// <summary>
    /// Overload with the count-changed event signature; the resource argument is ignored.
    /// </summary>
    void UpdateCostLabelColor(Resource whichResource)
    {
        UpdateCostLabelColor();
    }
    void UpdateCostLabelColor()
    {
        // Reads the diamond count from GameSystem: a fixed RGBA color when it covers the price,
        // red otherwise, and no change when no offer is bound.
        if (mTraderData != null)
        {
            if (GameSystem.GetResourceCount(ResourceId.Diamond) >= mTraderData.price)
            {
                costLabel.color = Constant.ColorByteToFloat(255, 237, 0, 255);
            }
            else
            {
                costLabel.color = Color.red;
            }
        }
    }

    public void ShowDiscount()
    {

        discount.SetActive(false);
    }
}
