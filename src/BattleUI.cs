using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// The battle page: both sides with their armies. The fight button sends the player's troops
/// (through the pre-battle page's CallFight; a PK from here) and the reply shows the result: won
/// or lost, the player's losses and the rewards. A replayed fight log shows the same way but
/// changes nothing.
/// </summary>
public class BattleUI : BaseUI
{
    public HeadIconForScaleItem myHeadIcon;
    public HeadIconForScaleItem peerHeadIcon;
    public UILabel myNameLabel;
    public UILabel peerNameLabel;
    public UILabel myArmyLabel;
    public UILabel peerArmyLabel;
    public GameObject fightButton;
    public GameObject resultPanel;
    public UILabel resultLabel;
    public UILabel lossLabel;
    public UIGrid rewardGrid;

    void Start()
    {
        UISystem.Instance.battleUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// The enemy's heroes and armies (not mine) go to the pre-battle page's enemy lists; the
    /// player's own are the player's soldiers.
    /// </summary>
    public void AddHeroAndArmyDatas(bool mine, JsonArray heros, JsonArray armys)
    {
        if (!mine)
        {
            UISystem.Instance.preBattleUI.AddEnemyHeroAndArmys(heros, armys);
        }
    }

    /// <summary>
    /// Opens the page before a fight: both sides, the player's troops and the enemy's armies from
    /// the pre-battle page, which also keeps the peer for the fight.
    /// </summary>
    public void BattleFieldPrepare(int peerUid, int myHeadIconId, int peerHeadIconId, string myName, string peerName)
    {
        PreBattleUI preBattleUI = UISystem.Instance.preBattleUI;
        preBattleUI.PeerUid = peerUid;
        preBattleUI.PeerHeadIconId = peerHeadIconId;
        preBattleUI.PeerName = peerName;
        myHeadIcon.HeadIconId = myHeadIconId;
        peerHeadIcon.HeadIconId = peerHeadIconId;
        myNameLabel.text = myName;
        peerNameLabel.text = peerName;
        myArmyLabel.text = ArmyText(new List<Soldier>(GameSystem.Soldiers.Values));
        List<Soldier> enemy = preBattleUI.CurrentEnemyArmys;
        peerArmyLabel.text = enemy == null ? string.Empty : ArmyText(enemy);
        resultPanel.SetActive(false);
        fightButton.SetActive(true);
        SetPageVisible(true);
    }

    /// <summary>
    /// Sends the player's troops. The pre-battle page sends no PK, so a PK goes from here.
    /// </summary>
    public void ButtonFightOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_battle1_1);
        fightButton.SetActive(false);
        PreBattleUI preBattleUI = UISystem.Instance.preBattleUI;
        if (preBattleUI.BattleType == BattleType.PK)
        {
            BattleManager.iAmAttacker = true;
            NetworkManager.PkFight(preBattleUI.PeerUid, GameSystem.normalPkSoldiers, preBattleUI.FightCallback);
        }
        else
        {
            preBattleUI.CallFight(GameSystem.normalPkSoldiers);
        }
    }

    /// <summary>
    /// The fight reply (or a fight log): {win (the attacker won), attacker and defender {nick,
    /// icon}, attack (the attacker's armies), heros and armys (the defender's), reward,
    /// newAPValue, relicWinEnemy (a won relic fight: the relic enemies beaten)}; each army {armyid,
    /// num, begin: {num}}. A refused fight can be sent again.
    /// </summary>
    public void FightCallback(JsonObject data, BattleType type)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            fightButton.SetActive(true);
            return;
        }
        bool replay = UISystem.Instance.mailUI.showPkLog;
        bool attacker = BattleManager.iAmAttacker;
        JsonObject me = (JsonObject)data[attacker ? "attacker" : "defender"];
        JsonObject peer = (JsonObject)data[attacker ? "defender" : "attacker"];
        myNameLabel.text = me["nick"].ToString();
        peerNameLabel.text = peer["nick"].ToString();
        myHeadIcon.HeadIconId = Convert.ToInt32(me["icon"]);
        peerHeadIcon.HeadIconId = Convert.ToInt32(peer["icon"]);
        JsonArray myArmys = (JsonArray)data[attacker ? "attack" : "armys"];
        myArmyLabel.text = ArmyText(ConstructSoldiers(myArmys));
        peerArmyLabel.text = ArmyText(ConstructSoldiers((JsonArray)data[attacker ? "armys" : "attack"]));

        bool won = (Convert.ToInt32(data["win"]) == 1) == attacker;
        resultLabel.text = TextManager.GetText(won ? "battle_won" : "battle_lost");

        List<string> losses = new List<string>();
        foreach (JsonObject army in myArmys)
        {
            Soldier soldier = GameSystem.ConstructSoldier(army);
            int lost = GameSystem.ConstructSoldier(army, true).PopulationCount - soldier.PopulationCount;
            if (lost > 0)
            {
                losses.Add(soldier.NameText + " -" + lost);
                if (!replay)
                {
                    GameSystem.Soldiers[soldier.Id].PopulationCount -= lost;
                }
            }
        }
        lossLabel.text = losses.Count > 0 ? string.Join(", ", losses.ToArray()) : TextManager.GetText("battle_no_loss");

        object value;
        List<RewardData> rewards = new List<RewardData>();
        if (data.TryGetValue("reward", out value))
        {
            rewards = ItemHelper.ReceiveItems((JsonObject)value, !replay);
        }
        ShowRewards(rewards);
        if (!replay && data.TryGetValue("newAPValue", out value))
        {
            Player.APFloat = Convert.ToSingle(value);
        }
        if (!replay && won)
        {
            if (type == BattleType.AttackRobber)
            {
                PreBattleUI.currentRobberItem.Robber.defeated = true;
                UISystem.Instance.preBattleUI.RemoveDefeatedRobber();
            }
            else if (type == BattleType.RelicExploration)
            {
                UISystem.Instance.remainExplorationUI.RemoveExplorationItem();
                UISystem.Instance.remainExplorationUI.WinEnemy = Convert.ToInt32(data["relicWinEnemy"]);
            }
        }
        // The tutorial's fight step is over when its fight is.
        if (!replay && type == BattleType.Tutorial && TutorialManager.CurrentIndex == TutorialManager.Index_StartFightVSZhangJiao)
        {
            TutorialManager.NextStep();
        }
        fightButton.SetActive(false);
        resultPanel.SetActive(true);
    }

    /// <summary>
    /// Leaves the battle; a replayed log is over.
    /// </summary>
    public void ButtonCloseOnClick()
    {
        SetPageVisible(false);
        UISystem.Instance.mailUI.showPkLog = false;
    }

    private void ShowRewards(List<RewardData> rewards)
    {
        foreach (Transform child in rewardGrid.GetChildList())
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
        GameObject prefab = Resources.Load("Prefab/MailAttachmentItem") as GameObject;
        foreach (RewardData reward in rewards)
        {
            NGUITools.AddChild(rewardGrid.gameObject, prefab).GetComponent<MailAttachmentItem>().Reset(reward.Id, reward.Type, reward.Count, false);
        }
        rewardGrid.Reposition();
    }

    private static List<Soldier> ConstructSoldiers(JsonArray armys)
    {
        List<Soldier> soldiers = new List<Soldier>();
        foreach (JsonObject army in armys)
        {
            soldiers.Add(GameSystem.ConstructSoldier(army));
        }
        return soldiers;
    }

    /// <summary>
    /// "Infantry 300 (Zhang Jiao), Archer 100": each army with its heroes.
    /// </summary>
    private static string ArmyText(List<Soldier> soldiers)
    {
        List<string> armies = new List<string>();
        foreach (Soldier soldier in soldiers)
        {
            string text = soldier.NameText + " " + soldier.PopulationCount;
            if (soldier.InvadeSoldierStorage.Heros.Count > 0)
            {
                List<string> heros = new List<Hero>(soldier.InvadeSoldierStorage.Heros).ConvertAll(h => h.NameText);
                text += " (" + string.Join(", ", heros.ToArray()) + ")";
            }
            armies.Add(text);
        }
        return string.Join(", ", armies.ToArray());
    }
}
