/// <summary>
/// Any good or reward seen the same way: its kind, id and name, how many the player owns and its
/// description.
/// </summary>
public class BaseAdaptedItemData
{
    public ItemType ItemType;
    public int ItemId;

    public BaseAdaptedItemData(int itemId, ItemType itemType)
    {
        ItemId = itemId;
        ItemType = itemType;
    }

    public string Name
    {
        get { return ItemHelper.GetItemName(ItemType, ItemId); }
    }

    /// <summary>
    /// "Owned: n" for the kinds counted in the player's stock, else empty.
    /// </summary>
    public string GetCurrentOwnText()
    {
        int count;
        switch (ItemType)
        {
            case ItemType.Resource:
                count = GameSystem.GetResourceCount((ResourceId)ItemId);
                break;
            case ItemType.YuanBao:
                count = Player.YuanBao;
                break;
            case ItemType.Prop:
                count = GameSystem.Props[(PropId)ItemId].PropCount;
                break;
            case ItemType.HeroSoul:
                count = GameSystem.HeroSouls[(HeroId)ItemId].Count;
                break;
            case ItemType.Soldier:
                count = GameSystem.Soldiers[(SoldierId)ItemId].PopulationCount;
                break;
            default:
                return string.Empty;
        }
        return string.Format(LocalizationTool.GetText("current_own"), count);
    }

    public void ShowInfoDialog()
    {
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText(ItemType.ToString().ToLower() + "_desc_" + ItemId), Name);
    }
}
