/// <summary>
/// One reward of a relic tile: its item type, id and count, with its icon and name.
/// </summary>
public class BaseResource
{
    public int Type;
    public int Id;
    public int Count;
    public UIAtlas SpriteAtlas;

    public string SpriteNameText
    {
        get { return ItemHelper.GetItemSpriteName((ItemType)Type, Id); }
    }

    public string NameText
    {
        get { return ItemHelper.GetItemName((ItemType)Type, Id); }
    }
}
