/*
 * Shows one robber; setting Robber stores it and redraws both the summary and the army list. The
 * summary writes the name, force and troop count, and toggles the boss mark. It shows each of the
 * two rewards only when its count is above zero, and joins the loot as name and count. The army
 * list is destroyed and rebuilt from the robber's soldiers, with each soldier followed by its
 * heroes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page of the robber list: the robber's name, force, troop count, rewards, loot and army.
/// </summary>
public class RobberDetailItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel forceLabel;
    public UILabel soldierCountLabel;
    public GameObject bossMark;
    public MailAttachmentItem reward1;
    public MailAttachmentItem reward2;
    public UILabel lootLabel;
    public UITable armyTable;

    private Robber robber;
    public Robber Robber
    {
        get { return robber; }
        set
        {
            robber = value;
            RefreshRobberDetailInfo();
            RefreshArmyList();
        }
    }

    public void RefreshRobberDetailInfo()
    {
        nameLabel.text = robber.name;
        forceLabel.text = robber.totalForce.ToString();
        soldierCountLabel.text = robber.totalSoldierCount.ToString();
        bossMark.SetActive(robber.isBoss);
        ShowReward(reward1, robber.rewardId1, robber.rewardCount1);
        ShowReward(reward2, robber.rewardId2, robber.rewardCount2);
        // For loot of Food 300 and Wood 120, this reads "<food name> 300, <wood name> 120"; empty
        // loot gives an empty label.
        List<string> loot = robber.ress.ConvertAll(r => r.NameText + " " + r.ResourceCount);
        lootLabel.text = string.Join(", ", loot.ToArray());
    }

    private void ShowReward(MailAttachmentItem item, ResourceId id, int count)
    {
        // A reward slot with a count of zero or below is hidden and left unfilled.
        item.gameObject.SetActive(count > 0);
        if (count > 0)
        {
            item.Reset((int)id, ItemType.Resource, count, false);
        }
    }

    /// <summary>
    /// Rebuilds the army list: each army, then its heroes.
    /// </summary>
    public void RefreshArmyList()
    {
        foreach (Transform child in armyTable.GetChildList())
        {
            // Deactivated first because Destroy waits for the end of the frame, so the old rows
            // stop showing at once.
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
        GameObject prefab = UISystem.Instance.preBattleUI.RobberArmyItemPrefab;
        foreach (Soldier soldier in robber.soldiers)
        {
            NGUITools.AddChild(armyTable.gameObject, prefab).GetComponent<ArmySimpleInfoItem>().DataObject = soldier;
            foreach (Hero hero in soldier.InvadeSoldierStorage.Heros)
            {
                NGUITools.AddChild(armyTable.gameObject, prefab).GetComponent<ArmySimpleInfoItem>().DataObject = hero;
            }
        }
        armyTable.Reposition();
    }
}
