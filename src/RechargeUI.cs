using UnityEngine;

/// <summary>
/// The recharge page (buying diamonds).
/// </summary>
public class RechargeUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.rechargeUI = this;
        pageGameObject.SetActive(false);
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
