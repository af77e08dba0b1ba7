using UnityEngine;

/// <summary>
/// The clan arena part of the clan page: the phase, the own line-up and the clan's selection
/// dialogs, and the battles' details.
/// </summary>
public class FamilyArenaContent : MonoBehaviour
{
    public FamilyArenaArmyConfigDialog armyConfigDialog;
    public FamilyArenaArmySelectDialog armySelectDialog;
    public UIButtonStateEx armyConfigButton;

    public FamilyArenaState FamilyArenaState
    {
        get { return Player.Family.ArenaState; }
    }

    public void Init()
    {
        armyConfigDialog.Init();
        armySelectDialog.Init();
        SetCanArmyConfig(FamilyArenaState == FamilyArenaState.joining);
    }

    public void ArmyConfigOnClick()
    {
        armyConfigDialog.ShowDialog();
    }

    public void ArmySelectOnClick()
    {
        armySelectDialog.ShowDialog();
    }

    /// <summary>
    /// The own line-up button is usable until the line-up is sent.
    /// </summary>
    public void SetCanArmyConfig(bool canConfig)
    {
        armyConfigButton.Press = canConfig;
    }

    /// <summary>
    /// Shows which teams fought one arena battle.
    /// </summary>
    public void ShowBattleDetail(string attackerTeamId, string defencerTeamId)
    {
        UISystem.ShowDialog(string.Format(LocalizationTool.GetText("family_arena_battle_detail_"), attackerTeamId, defencerTeamId),
                            LocalizationTool.GetText("family_arena_battle_detail"));
    }
}
