/*
 * Shows the player's vassals as pooled VassalItem rows in a grid. Each time the page turns visible
 * it asks the server for the sub-city list. A reply whose code is OK replaces the whole vassals
 * list, and RefreshItems then resizes the row pool and binds row i to vassal i. BootOutVassal
 * removes one vassal locally and rebuilds the rows the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// The page of the player's vassals (sub-cities), one row each, loaded from the sub-city list
/// each time the page shows.
/// </summary>
public class VassalsUI : BaseUI
{
    public List<Vassal> vassals = new List<Vassal>();
    public UIGrid grid;
    /// <summary>
    /// Holds the rows not in use.
    /// </summary>
    public Transform recycle;

    private List<VassalItem> usedItems = new List<VassalItem>();
    private List<VassalItem> recycledItems = new List<VassalItem>();

    void Start()
    {
        UISystem.Instance.vassalsUI = this;
        pageGameObject.SetActive(false);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            // The list is fetched again on every show, and the old rows stay on screen until the
            // reply arrives.
            NetworkManager.GetSubCityInfo(GetSubCityInfoFinish);
        }
    }

    public void GetSubCityInfoFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("VassalsUI.GetSubCityInfoFinish --------------- with code:{0} data:{1}", code, data));
        // On any other code the previous list and rows stay as they were.
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        // The list is cleared only after a good reply, so a failed request never leaves the page
        // empty.
        vassals.Clear();
        foreach (JsonObject sub in (JsonArray)data["subs"])
        {
            Vassal vassal = new Vassal();
            vassal.playerId = Convert.ToInt32(sub["uid"]);
            vassal.playerName = Convert.ToString(sub["subNick"]);
            vassal.currrentLevel = Convert.ToInt32(sub["subLevel"]);
            vassal.tBid = Convert.ToInt32(sub["tbid"]);
            vassal.taxLevel = Convert.ToInt32(sub["taxlv"]);
            // The server's tax resource number is cast straight to ResourceId.
            vassal.vassalResourceId = (ResourceId)Convert.ToInt32(sub["taxResID"]);
            vassal.taxStartTime = Convert.ToInt64(sub["taxTime"]);
            vassal.robberCount = Convert.ToInt32(sub["robberCount"]);
            vassals.Add(vassal);
        }
        RefreshItems();
    }

    /// <summary>
    /// A vassal set free no longer pays tribute: it leaves the list.
    /// </summary>
    public void BootOutVassal(Vassal vassal)
    {
        vassals.Remove(vassal);
        RefreshItems();
    }

    private void RefreshItems()
    {
        // The pool is sized to the vassal count first, because the loop below indexes usedItems
        // from 0 to vassals.Count minus 1.
        PrefabHelper.AdjustPrefabItemCount<VassalItem>(vassals.Count, recycle, grid.transform, usedItems, recycledItems, Resources.Load("Prefab/VassalItem") as GameObject);
        for (int i = 0; i < vassals.Count; i++)
        {
            // Reset moves the row's robber-kill subscription from its previous vassal to the new
            // one, so a reused row does not update for two vassals.
            usedItems[i].Reset(vassals[i]);
        }
        // Reposition runs after all rows are bound, so the grid lays them out at their final
        // count.
        grid.Reposition();
    }
}
