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
    }

    /// <summary>
    /// Showing the page loads the team bag.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            NetworkManager.GetFactionBattleTrickBagData(Player.FactionBattleType, teamApplyPage.GetFactionBattleTrickBagDataFinish);
        }
    }

    public static void ShowMyArrivePrompt()
    {
        instance.arrivePromptLabel.text = string.Format(TextManager.GetText("fb_arrive_hour_"), FBMyInfo.hourArrive);
    }
}
