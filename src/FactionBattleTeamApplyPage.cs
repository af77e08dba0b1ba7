using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// The faction battle's team page: the teams, and the team bag's strategy props (ids 3001 on),
/// whose pending counts are sent with the confirm button.
/// </summary>
public class FactionBattleTeamApplyPage : MonoBehaviour
{
    const int FIRST_TRICK_PROP_ID = 3001;

    public FactionBattleTrickItem[] trickPropItems = new FactionBattleTrickItem[5];
    public FactionBattleTeamApplyItem[] teamItems = new FactionBattleTeamApplyItem[3];
    public UILabel trickTotalLabel;

    private int trickTotal;

    public IEnumerable<FactionBattleTrickItem> TrickPropItemList
    {
        get { return trickPropItems; }
    }

    public IEnumerable<FactionBattleTeamApplyItem> TeamItemList
    {
        get { return teamItems; }
    }

    public void Init()
    {
        for (int i = 0; i < trickPropItems.Length; i++)
        {
            FactionBattleTrickItem item = trickPropItems[i];
            item.TrickPropId = FIRST_TRICK_PROP_ID + i;
            Resource resource = GameSystem.Props[(PropId)item.TrickPropId].Resource;
            item.TrickPropName = resource.NameText;
            item.trickNameLabel.text = resource.NameText;
            item.trickSprite.spriteName = resource.SpriteNameText;
            item.InitAdjustNumberControl();
        }
    }

    /// <summary>
    /// The pending props of every row, as the rows change them.
    /// </summary>
    public void FactionBattleTrickPropCountChange(int delta)
    {
        trickTotal += delta;
        trickTotalLabel.text = trickTotal.ToString();
    }

    /// <summary>
    /// Sends each row's pending count; its reply goes to that row.
    /// </summary>
    public void ConfirmTrickOnClick()
    {
        foreach (FactionBattleTrickItem item in trickPropItems)
        {
            if (item.TrickTempNumber != 0)
            {
                NetworkManager.AddFactionBattleTrickBag(item.TrickPropId, item.TrickTempNumber, Player.FactionBattleType, item.AddFactionBattleTrickBagFinish);
            }
        }
        trickTotal = 0;
        trickTotalLabel.text = trickTotal.ToString();
    }

    /// <summary>
    /// The team bag from the server: every row shows its committed count, pending ones dropped.
    /// </summary>
    public void GetFactionBattleTrickBagDataFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            return;
        }
        foreach (FactionBattleTrickItem item in trickPropItems)
        {
            item.TrickNumber = 0;
            foreach (JsonObject prop in (JsonArray)data["bagdata"])
            {
                if (Convert.ToInt32(prop["propid"]) == item.TrickPropId)
                {
                    item.TrickNumber += Convert.ToInt32(prop["num"]);
                }
            }
            item.Reset();
        }
        trickTotal = 0;
        trickTotalLabel.text = trickTotal.ToString();
    }
}
