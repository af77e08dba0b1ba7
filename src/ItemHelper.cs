/*
 * Turns rewards from the server into RewardData lists and applies them to the player's state.
 * ReceiveItems reads a reward's parallel arrays and can hand each entry to Credit, which adds it
 * to the matching store in GameSystem or Player and returns the Resource that changed so the
 * change can pop up. GetItemName and GetItemSpriteName give an item's text and sprite by type and
 * id, GetIconItem puts that sprite under a parent, and ConvertPairDataToRewardData builds the same
 * list from pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// Rewards and goods of every kind: their names and icons, and crediting them to the player.
/// </summary>
public class ItemHelper
{
    /// <summary>
    /// Reads a reward {type:[...], id:[...], num:[...]}; addToPlayer credits each item, showChange
    /// also pops up the change of each credited count. Returns the rewards for a reward dialog.
    /// </summary>
    public static List<RewardData> ReceiveItems(JsonObject reward, bool addToPlayer = true, bool showChange = false)
    {
        List<RewardData> rewards = new List<RewardData>();
        // A null reward, or one without "type", gives an empty list and credits nothing.
        if (reward == null || !reward.ContainsKey("type"))
        {
            return rewards;
        }
        // The three lists are read at the same index, so "id" and "num" need at least as many
        // entries as "type".
        IList types = (IList)reward["type"];
        IList ids = (IList)reward["id"];
        IList nums = (IList)reward["num"];
        for (int i = 0; i < types.Count; i++)
        {
            // For example, type [4], id [7], num [3] gives one HeroSoul reward: three shards of
            // hero 7.
            RewardData data = new RewardData((ItemType)Convert.ToInt32(types[i]), Convert.ToInt32(ids[i]), Convert.ToInt32(nums[i]));
            rewards.Add(data);
            if (addToPlayer)
            {
                Resource changed = Credit(data);
                // Only Resource, YuanBao, Prop and HeroSoul return a resource, so the other kinds
                // never pop up, even with showChange.
                if (showChange && changed != null)
                {
                    // The amount shown is the reward's count, not the new total.
                    UISystem.DisplayResourceChanged(changed, data.Count);
                }
            }
        }
        return rewards;
    }

    /// <summary>
    /// Adds one reward to the player's state; returns the resource whose count changed, if any.
    /// </summary>
    private static Resource Credit(RewardData data)
    {
        switch (data.Type)
        {
            case ItemType.Resource:
                GameSystem.ChangeResourceCount((ResourceId)data.Id, data.Count);
                return GameSystem.Resources[(ResourceId)data.Id];
            // The id is ignored; the diamonds go to the Diamond resource.
            case ItemType.YuanBao:
                GameSystem.ChangeResourceCount(ResourceId.Diamond, data.Count);
                return GameSystem.Resources[ResourceId.Diamond];
            case ItemType.Prop:
                GameSystem.Props[(PropId)data.Id].PropCount += data.Count;
                return GameSystem.Props[(PropId)data.Id].Resource;
            case ItemType.HeroSoul:
                GameSystem.HeroSouls[(HeroId)data.Id].Count += data.Count;
                return GameSystem.HeroSouls[(HeroId)data.Id].Resource;
            case ItemType.Hero:
                // A hero gained starts at level 1.
                Hero hero = GameSystem.Heros[(HeroId)data.Id];
                // Math.Max keeps the level of a hero gained again; the reward's count is ignored
                // for heroes.
                hero.Level = Math.Max(hero.Level, 1);
                hero.Gained = true;
                return null;
            case ItemType.Soldier:
                GameSystem.Soldiers[(SoldierId)data.Id].PopulationCount += data.Count;
                return null;
            case ItemType.AP:
                // AP and VIP go through setters that raise Player's change events; VipExp and
                // Contribution are plain fields and raise none.
                Player.APFloat += data.Count;
                return null;
            case ItemType.VIP:
                Player.Vip += data.Count;
                return null;
            case ItemType.VipExp:
                Player.VipExp += data.Count;
                return null;
            case ItemType.Contribution:
                Player.Contribution += data.Count;
                return null;
        }
        // Any other type value credits nothing.
        return null;
    }

    public static string GetItemName(ItemType type, int id)
    {
        switch (type)
        {
            case ItemType.Resource:
                return TextManager.GetText("resource_name_" + id);
            case ItemType.YuanBao:
                return TextManager.GetText("resource_name_" + (int)ResourceId.Diamond);
            case ItemType.Prop:
                return GameSystem.Props[(PropId)id].Resource.NameText;
            case ItemType.HeroSoul:
                return GameSystem.HeroSouls[(HeroId)id].Resource.NameText;
            case ItemType.Hero:
                return TextManager.GetText("hero_name_" + id);
            case ItemType.Soldier:
                return TextManager.GetText("soldier_name_" + id);
        }
        // Other kinds use their enum name and ignore the id; AP gives the key "item_name_AP".
        return TextManager.GetText("item_name_" + type);
    }

    public static string GetItemSpriteName(ItemType type, int id)
    {
        // For example, HeroSoul with id 12 gives "herosoul_12".
        return type.ToString().ToLower() + "_" + id;
    }

    public static BaseAdaptedItemData CreateAdaptedItemData(int id, ItemType type)
    {
        return new BaseAdaptedItemData(id, type);
    }

    /// <summary>
    /// Shows the item's icon under the parent, reusing the icon already there.
    /// </summary>
    public static UISprite GetIconItem(BaseAdaptedItemData data, Transform parent)
    {
        // The search includes the parent itself and inactive children, and the first sprite found
        // is reused. A child named "icon" is added only when there is none.
        UISprite icon = parent.GetComponentInChildren<UISprite>(true);
        if (icon == null)
        {
            GameObject iconObject = NGUITools.AddChild(parent.gameObject);
            iconObject.name = "icon";
            icon = iconObject.AddComponent<UISprite>();
        }
        icon.spriteName = GetItemSpriteName(data.ItemType, data.ItemId);
        return icon;
    }

    /// <summary>
    /// Rewards given as (item type, (id, count)) pairs, for a reward dialog.
    /// </summary>
    public static List<RewardData> ConvertPairDataToRewardData(List<GOLib.ExtendType.Pair<int, GOLib.ExtendType.Pair<int, int>>> pairs)
    {
        List<RewardData> rewards = new List<RewardData>();
        foreach (GOLib.ExtendType.Pair<int, GOLib.ExtendType.Pair<int, int>> pair in pairs)
        {
            // d1 is the item type, d2.d1 the id and d2.d2 the count.
            rewards.Add(new RewardData((ItemType)pair.d1, pair.d2.d1, pair.d2.d2));
        }
        return rewards;
    }
}
