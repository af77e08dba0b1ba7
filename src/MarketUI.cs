using UnityEngine;

/// <summary>
/// The market page (buying materials).
/// </summary>
public class MarketUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.marketUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Answer of a "not enough" dialog: a confirm opens the market page.
    /// </summary>
    public static void JumpToMarket(bool confirmed)
    {
        if (confirmed)
        {
            UISystem.Instance.marketUI.SetPageVisible(true);
        }
    }
}
