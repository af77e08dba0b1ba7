/*
 * Each time the page turns visible, fills one label with a line per VIP level that lists the items
 * of that level's gift.
 */
using System.Collections.Generic;
using SLGSanGuo.DataClass;

/// <summary>
/// The VIP page: what each VIP level gives, a line a level with its gift's items.
/// </summary>
public class VipUI : BaseUI
{
    public UILabel giftsLabel;

    void Start()
    {
        UISystem.Instance.vipUI = this;
        pageGameObject.SetActive(false);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            List<string> lines = new List<string>();
            // Levels run from 0 up to the VIP table's row count minus 1, so a table of 4 rows
            // gives lines for levels 0 to 3.
            for (int level = 0; level < DataManager.GetVipDatas().list.Count; level++)
            {
                VipGift gift = new VipGift(level);
                GiftData data = gift.GiftData;
                List<string> items = new List<string>();
                // The three reward lists are read in step by the same index, so they must be of
                // equal length.
                for (int i = 0; i < data.RewardTypeList.Count; i++)
                {
                    // Each item reads as name, then "x", then count; 5 of an item named Food gives
                    // "Foodx5".
                    items.Add(ItemHelper.GetItemName((ItemType)data.RewardTypeList[i], data.RewardIdList[i]) + "x" + data.RewardCountList[i]);
                }
                lines.Add(TextManager.GetText("vip_rank_" + gift.VipLevel) + ": " + string.Join(", ", items.ToArray()));
            }
            giftsLabel.text = string.Join("\n", lines.ToArray());
        }
    }
}
