using UnityEngine;

/// <summary>
/// The recharge page (buying diamonds): one RechargeItem per recharge package.
/// </summary>
public class RechargeUI : BaseUI
{
    public UIGrid grid;

    void Start()
    {
        UISystem.Instance.rechargeUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        GameObject prefab = Resources.Load("Prefab/RechargeItem") as GameObject;
        foreach (NewRechargeData data in DataManager.GetNewRechargeDatas().list)
        {
            RechargeItem item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<RechargeItem>();
            // The flag first: setting the id draws the badge with it.
            item.HasReward = data.Reward > 0;
            item.RechargeId = data.ID;
        }
        grid.Reposition();
    }

    /// <summary>
    /// Answer of a "not enough diamonds" dialog: a confirm opens the recharge page.
    /// </summary>
    public static void JumpToRechargeUI(bool confirmed)
    {
        if (confirmed)
        {
            UISystem.Instance.rechargeUI.SetPageVisible(true);
        }
    }
}
