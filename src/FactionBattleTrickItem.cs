/*
 * Shows one faction battle trick item and lets the player queue or spend it.
 * InitAdjustNumberControl hooks an AdjustNumberControl to this item, and its changes reach
 * TrickAmountChangeHandler, which in the Join phase moves a pending count (trickTempNumber)
 * between the player's prop stock and the committed count (trickNumber). ItemOnClick checks
 * leadership, count, phase and troop state before a confirmation dialog sends a use request, and
 * UseTrickPropFinish applies the server's reply. AddFactionBattleTrickBagFinish commits the
 * pending count on success or fetches the bag again on failure, while Reset drops the pending
 * count.
 */
using System;
using GOLib;
using SimpleJson;
using UnityEngine;

public class FactionBattleTrickItem : MonoBehaviour
{
    public Resource trickPropResource;
    /// <summary>
    /// Driven by InitAdjustNumberControl; the control's transform and alert events land in this
    /// item's handlers.
    /// </summary>
    public AdjustNumberControl adjustNumberControl;
    /// <summary>
    /// 锦囊图片
    /// </summary>
    public UISprite trickSprite;
    /// <summary>
    ///  玩家锦囊数
    /// </summary>
    public UILabel trickNumberLabel;
    /// <summary>
    /// 锦囊名称
    /// </summary>
    public UILabel trickNameLabel;
    /// <summary>
    /// 鼓舞总数
    /// </summary>
    public UILabel trickInspireTotalLabel;
    /// <summary>
    /// 复活锦囊数
    /// </summary>
    public UILabel trickReviveLabel;
    private string trickPropName;
    public string TrickPropName
    {
        get { return trickPropName; }
        set
        {
            trickPropName = value;
        }
    }
    private int trickPropId;

    public int TrickPropId
    {
        get { return trickPropId; }
        set {trickPropId = value;}
    }

    /// <summary>
    /// Pending count not yet committed. It is added to trickNumber for display and subtracted from
    /// the prop stock when the add succeeds. Reset and AddFactionBattleTrickBagFinish set it back
    /// to 0.
    /// </summary>
    private int trickTempNumber;

    public int TrickTempNumber
    {
        get { return trickTempNumber; }
        set { trickTempNumber = value; }
    }
    /// <summary>
    /// Committed count for the battle. The setter redraws the label, so the label shows only this
    /// count until a pending change redraws it with the sum.
    /// </summary>
    private int trickNumber;

    public int TrickNumber
    {
        get { return trickNumber; }
        set
        {
            trickNumber = value;
           
            trickNumberLabel.text = string.Format("{0}", trickNumber);
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}

    /// <summary>
    /// Must run before the control is used. It clears both unit lists and assigns both events
    /// rather than adding to them, so earlier subscribers are dropped before this item's handlers
    /// are attached again. That includes this item's own handlers from a previous call.
    /// </summary>
    public void InitAdjustNumberControl()
    {
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();
        adjustNumberControl.Event_Alert = delegate(AlertMsg msg, System.Object obj)
        {
            return;
        };

        adjustNumberControl.Event_Transformed = delegate(Int32 amount)
        {
            return;
        };

       

        if (this != null)
        {
            AdjustUnit inputUnit = new AdjustUnit();


            inputUnit.unitObject = this;

            // Example: a stock of 5 with 2 pending reports 3.
            inputUnit.getCurrentAmount = delegate(System.Object obj)
            {
                // The stock left once the pending count is added, so pending stays within the stock.
                return GameSystem.Props[(PropId)trickPropId].PropCount - trickTempNumber;
            };

           

            // The input side gets only a floor of 0 here; no upper limit is set for it.
            inputUnit.getLowerLimit = delegate(System.Object obj)
            {
                return 0; 
              
            };

            adjustNumberControl.inputList.Add(inputUnit);


            AdjustUnit outputUnit = new AdjustUnit();
            outputUnit.unitObject = this;
            // Example: 4 committed and 2 pending reports 6, which must stay between 0 and 10000.
            outputUnit.getCurrentAmount = delegate(System.Object obj)
            {
                return  trickNumber+ trickTempNumber; 
            };


            outputUnit.getLowerLimit = delegate(System.Object obj)
            {
                return 0; 
            };

            outputUnit.getUpperLimit = delegate(System.Object obj)
            {
                return 10000;
            };

            adjustNumberControl.outputList.Add(outputUnit);
            
            // Added after the empty delegate assigned above, so each event runs that no-op and
            // then this item's handler.
            adjustNumberControl.Event_Transformed += TrickAmountChangeHandler;
           
            adjustNumberControl.Event_Alert += AlertMsgHandler;
        }

        
    }

   



    /// <summary>
    /// 处理锦囊数量改变
    /// count为正代表增加锦囊的使用数，反之
    /// </summary>
    void TrickAmountChangeHandler(int count)
    {
        // Only the Join phase accepts changes. In any other phase a dialog is shown and both
        // counts stay as they are.
        if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Join)
        {
            int oldTempNumber = trickTempNumber;
            // With no stock the pending count is not touched. The label is still redrawn, and a
            // change of 0 is reported below.
            if (GameSystem.Props[(PropId)trickPropId].PropCount>0)
            {
                // Item 3005 is limited: once either the pending or the committed count is above 1,
                // further increases are refused with a dialog and the count is left as it was.
                if (trickPropId != 3005)
                {
                    this.trickTempNumber += count;
                }
                else
                {
                    // Example: pending 2 with count +1 shows the dialog and reports a change of 0.
                    // A negative count always goes through.
                    if (count > 0 && (this.trickTempNumber > 1 || this.trickNumber > 1))
                    {
                        UISystem.ShowDialog(TextManager.GetText("fb_add_out_of_place"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                    }
                    else
                    {
                        this.trickTempNumber += count;
                    }
                }
            }
           
            // The TrickNumber setter writes only the committed count, so this overwrites the label
            // with committed plus pending.
            trickNumberLabel.text=string.Format("{0}",TrickNumber+trickTempNumber);

            // Only the change the pending count took is reported, so the page total stays with it.
            FactionBattleUI.instance.teamApplyPage.FactionBattleTrickPropCountChange(trickTempNumber - oldTempNumber);

            // The sound follows the requested count, so it also plays when an increase was
            // refused.
            if (count!=0)
            {
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_number_change);
            }
           
        }else
        {
            UISystem.ShowDialog(TextManager.GetText("fb_add_out_of_place"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
        }
    }

    /// <summary>
    /// 当锦囊使用值到达下限
    /// 或者
    /// 玩家锦囊数目到达上限时触发
    /// 浮动提示达到极限
    /// </summary>
    void AlertMsgHandler(AlertMsg msg, System.Object eventObject)
    {
      
        if (AlertMsg.InputReachLowerLimitAndDoNothing == msg)
        {
            UISystem.ShowDialog(TextManager.GetText("trick_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
        }
        else if (AlertMsg.OutputReachUpperLimitAndDoNothing == msg)
        {
        }
    }
    /// <summary>
    /// 直接使用锦囊
    /// </summary>
    public void ItemOnClick()
    {
       
        // Checks run in order: leader, committed count above 0, Operate phase, then troop state.
        // Each failed check shows its own dialog, except that 3004 outside Moving and 3005 outside
        // AtSite or Moving do nothing at all.
        if (FactionBattleUI.FBMyInfo.iAmLeader)
        {
            if (trickNumber > 0)
            {
                if (trickPropId != 3005)
                {
                    if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Operate)
                    {
                        // 3004 is offered only while the troop is Moving.
                        if (trickPropId == 3004)
                        {
                            if (FactionBattleUI.FBMyInfo.troopState==FactionTroopState.Moving)
                            {
                                UISystem.ShowDialog(TextManager.GetText("fb_confirm_use"), trickPropName, ConfirmStyle.YesNo, XiaoChanStyle.normal, UseConfirmCallBack, null, string.Empty, string.Empty, true);
                            }
                           
                        }else
                        {
                            if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.AtSite)
                            {
                                // 3001 is not used from here. The dialog points the player
                                // elsewhere and no request is sent.
                                if (trickPropId == 3001)//复活锦囊
                                {
                                    UISystem.ShowDialog(TextManager.GetText("fb_please_click_revive_button"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                                }else
                                {
                                    UISystem.ShowDialog(TextManager.GetText("fb_confirm_use"), trickPropName, ConfirmStyle.YesNo, XiaoChanStyle.normal, UseConfirmCallBack, null, string.Empty, string.Empty, true);
                                }
                            }
                            else
                            {
                                UISystem.ShowDialog(TextManager.GetText("fb_use_only_at_site"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                            }
                        }
                      
                    }
                    else
                    {
                        UISystem.ShowDialog(TextManager.GetText("fb_use_out_of_place"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                    }
                   
                }else
                {
                    if (FactionBattleUI.CurrentPhase == FactionBattlePhase.Operate)
                    {
                        // 3005 accepts either AtSite or Moving.
                        if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.AtSite ||
                                    FactionBattleUI.FBMyInfo.troopState == FactionTroopState.Moving)
                        {
                            UISystem.ShowDialog(TextManager.GetText("fb_confirm_use"), trickPropName, ConfirmStyle.YesNo, XiaoChanStyle.normal, UseConfirmCallBack, null, string.Empty, string.Empty, true);
                        }
                    }else
                    {
                        UISystem.ShowDialog(TextManager.GetText("fb_use_out_of_place"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                    }
                    
                }

                
            }
            else
            {
                UISystem.ShowDialog(TextManager.GetText("trick_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
            }
        }else
        {
            UISystem.ShowDialog(TextManager.GetText("fb_not_leader"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
        }
    }

    /// <summary>
    /// 使用锦囊确认回调
    /// </summary>
    void UseConfirmCallBack(bool result)
    {
        // A declined dialog sends nothing. An accepted one asks to use exactly one of this prop.
        if (result)
        {
            NetworkManager.FactionBattleTrickBagUse(trickPropId, 1, Player.FactionBattleType, UseTrickPropFinish);
        }
    }

    /// <summary>
    /// 使用锦囊从后台返回，通知界面更新
    /// </summary>
    void UseTrickPropFinish(JsonObject data)
    {
        // Only CODE_OK changes any state; any other code is just logged.
        int code = Convert.ToInt32(data["code"]);
        string msg = Convert.ToString(data["msg"]);

        Debug.Log(string.Format("FactionBattleTrickBagUseFinish  --------------- with code:{0} data:{1} msg{2}", code, data, msg));

        if (NetworkManager.CODE_OK == code)
        {
            JsonArray arrData = data["bagdata"] as JsonArray;
           

            // The decrement stands only if bagdata has no entry for this prop. A matching entry
            // overwrites it with the server's count, and the last match wins.
            TrickNumber -=1;
            

            foreach (JsonObject item in arrData)
            {
                if (trickPropId == Convert.ToInt32(item["propid"]))
                {
                    TrickNumber = Convert.ToInt32(item["num"]);
                }
            }

            if (data.ContainsKey("inspireTotal"))
            {
                // Every team item gets the same inspireTotal value.
                foreach (FactionBattleTeamApplyItem item in FactionBattleUI.instance.teamApplyPage.TeamItemList)
                {
                    item.InspireTotal = Convert.ToInt32(data["inspireTotal"]);
                }
            }

            if (data.ContainsKey("hourArrive"))
            {
                FactionBattleUI.FBMyInfo.hourArrive = Convert.ToInt32(data["hourArrive"]);
                FactionBattleUI.ShowMyArrivePrompt();
            }

            if (data.ContainsKey("team"))
            {
                JsonObject team = data["team"] as JsonObject;
                // The flag is set only when nSneakPropUsed is exactly 1; any other number clears
                // it.
                FactionBattleUI.FBMyInfo.isSneakPropUsed = Convert.ToInt32(team["nSneakPropUsed"]) == 1?true:false;
            }

           
        }
    }

    /// <summary>
    /// 增加城池锦囊败局消息处理
    /// </summary>
    public void Reset()
    {
        // Drops the pending count. The label is rewritten with the committed count alone and
        // pending returns to 0; the prop stock is not touched.
        trickNumberLabel.text = TrickNumber.ToString();
        TrickTempNumber = 0;
    }

    /// <summary>
    /// 增加城池锦囊从后台返回，通知界面更新
    /// </summary>
    public void AddFactionBattleTrickBagFinish(JsonObject data)
    {


        int code = Convert.ToInt32(data["code"]);
        string msg = Convert.ToString(data["msg"]);

        Debug.Log(
            string.Format(
                "AddFactionBattleTrickBagFinish  --------------- with code:{0} data:{1} msg{2}",
                code,
                data,
                msg));


        if (NetworkManager.CODE_OK == code)
        {

            

            // Commits the pending count against the local stock: a stock of 5 with 2 pending
            // becomes 3. Pending is cleared right after, so it is not subtracted twice.
            int currentCount = GameSystem.Props[(PropId)trickPropId].PropCount - TrickTempNumber;
            GameSystem.Props[(PropId)trickPropId].PropCount = currentCount;

            

            TrickTempNumber = 0;
            JsonArray arrData = data["bagdata"] as JsonArray;
            

            // Every trick item on the team page, not just this one, is rebuilt from bagdata. Each
            // starts at 0 and adds the num of every entry with its propid, so an item with no
            // entry ends at 0 and duplicate entries are summed.
            TrickNumber = 0;
            foreach (FactionBattleTrickItem item in FactionBattleUI.instance.teamApplyPage.TrickPropItemList)
            {
                item.TrickNumber = 0;
                foreach (JsonObject arrObj in arrData)
                {
                    
                    if (Convert.ToInt32(arrObj["propid"]) == item.trickPropId)
                    {
                        item.TrickNumber += Convert.ToInt32(arrObj["num"]);
                    }
                   
                }
            }
        }
        else
        {
            // On failure the pending count is kept, and the whole trick bag is fetched again with
            // the team apply page's handler taking the reply.
            NetworkManager.GetFactionBattleTrickBagData(Player.FactionBattleType, FactionBattleUI.instance.teamApplyPage.GetFactionBattleTrickBagDataFinish);
        }
    }
}
