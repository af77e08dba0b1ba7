using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// The clan arena part of the clan page: the phase, the own line-up and the clan's selection
/// dialogs, and the arena's battles, one row each, with their details.
/// </summary>
public class FamilyArenaContent : MonoBehaviour
{
    public FamilyArenaArmyConfigDialog armyConfigDialog;
    public FamilyArenaArmySelectDialog armySelectDialog;
    public UIButtonStateEx armyConfigButton;
    public UIGrid resultGrid;
    public Transform recycle;

    GameObject mResultItemPrefab;
    List<FamilyArenaBattleResultItem> mUsedResultItemList = new List<FamilyArenaBattleResultItem>();
    List<FamilyArenaBattleResultItem> mRecycledResultItemList = new List<FamilyArenaBattleResultItem>();

    public FamilyArenaState FamilyArenaState
    {
        get { return Player.Family.ArenaState; }
    }

    public void Init()
    {
        armyConfigDialog.Init();
        armySelectDialog.Init();
        mResultItemPrefab = Resources.Load("Prefab/FamilyArenaBattleResultItem") as GameObject;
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
    /// Lists the arena's battles from the server, numbered by their place in the list.
    /// </summary>
    public void GetBattleResult()
    {
        NetworkManager.GetFamilyArenaBattleResult(GetBattleResultCallback);
    }

    void GetBattleResultCallback(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            return;
        }
        JsonArray battles = (JsonArray)data["battles"];
        PrefabHelper.AdjustPrefabItemCount<FamilyArenaBattleResultItem>(battles.Count, recycle, resultGrid.transform, mUsedResultItemList, mRecycledResultItemList, mResultItemPrefab);
        for (int i = 0; i < battles.Count; i++)
        {
            FamilyArenaBattleResultData result = FamilyArenaBattleResultData.Parse((JsonObject)battles[i]);
            result.index = i + 1;
            mUsedResultItemList[i].Reset(result);
        }
        resultGrid.Reposition();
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
