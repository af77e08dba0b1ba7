using System;
using SimpleJson;
using UnityEngine;

/// <summary>
/// The faction battle page: its battle field, team page and buff purchase, the phase and the
/// player's own troop.
/// </summary>
public class FactionBattleUI : BaseUI
{
    /// <summary>
    /// The player's part in the faction battle.
    /// </summary>
    public static class FBMyInfo
    {
        public static bool iAmLeader;
        public static FactionTroopState troopState;
        /// <summary>
        /// Hours until the troop arrives.
        /// </summary>
        public static int hourArrive;
        public static bool isSneakPropUsed;
    }

    public static FactionBattleUI instance;
    public static FactionBattlePhase CurrentPhase;

    public FactionBattleBattleFieldPage battleFieldPage;
    public FactionBattleTeamApplyPage teamApplyPage;
    public FBBuffBuyDialog buffBuyDialog;
    public UILabel arrivePromptLabel;
    public UILabel buffLabel;

    /// <summary>
    /// The faction's buff in tenths of a percent.
    /// </summary>
    public int MyFactionBuff;

    void Start()
    {
        instance = this;
        UISystem.Instance.factionBattleUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        teamApplyPage.Init();
        buffBuyDialog.pageGameObject.SetActive(false);
        buffBuyDialog.Event_OnClick = BuyBuff;
    }

    /// <summary>
    /// Showing the page loads the battle's state and the team bag.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            NetworkManager.GetFactionBattleInfo(Player.FactionBattleType, GetFactionBattleInfoFinish);
            NetworkManager.GetFactionBattleTrickBagData(Player.FactionBattleType, teamApplyPage.GetFactionBattleTrickBagDataFinish);
        }
    }

    /// <summary>
    /// The phase, the player's troop and the faction's buff; the battle field shows its armies
    /// while the battle is in its operate phase.
    /// </summary>
    void GetFactionBattleInfoFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            return;
        }
        CurrentPhase = (FactionBattlePhase)Convert.ToInt32(data["phase"]);
        FBMyInfo.iAmLeader = Convert.ToBoolean(data["leader"]);
        FBMyInfo.troopState = (FactionTroopState)Convert.ToInt32(data["troopState"]);
        FBMyInfo.hourArrive = Convert.ToInt32(data["hourArrive"]);
        if (FBMyInfo.troopState == FactionTroopState.Moving)
        {
            ShowMyArrivePrompt();
        }
        else
        {
            arrivePromptLabel.text = string.Empty;
        }
        SetFactionBuff(Convert.ToInt32(data["buff"]));
        FactionBattleBattleFieldPage.Init();
        FactionBattleBattleFieldPage.ShowArmys(CurrentPhase == FactionBattlePhase.Operate);
    }

    void SetFactionBuff(int buff)
    {
        MyFactionBuff = buff;
        buffLabel.text = string.Format("{0}: {1}%", TextManager.GetText("fb_buy_buff_prompt"), MyFactionBuff * 0.1f);
    }

    /// <summary>
    /// Opens the buff dialog at the faction's buff.
    /// </summary>
    public void BuffOnClick()
    {
        buffBuyDialog.SetPageVisible(true);
        buffBuyDialog.Refresh(MyFactionBuff);
    }

    /// <summary>
    /// Buys the dialog's count of buff units; the reply gives the new buff and diamonds.
    /// </summary>
    void BuyBuff()
    {
        if (buffBuyDialog.useCount > 0)
        {
            NetworkManager.BuyFactionBattleBuff(buffBuyDialog.useCount, Player.FactionBattleType, BuyBuffFinish);
        }
    }

    void BuyBuffFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            return;
        }
        Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);
        SetFactionBuff(Convert.ToInt32(data["buff"]));
        buffBuyDialog.SetPageVisible(false);
    }

    public static void ShowMyArrivePrompt()
    {
        instance.arrivePromptLabel.text = string.Format(TextManager.GetText("fb_arrive_hour_"), FBMyInfo.hourArrive);
    }
}
