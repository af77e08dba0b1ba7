/// <summary>
/// Action points shown as a resource, for the resource change popup.
/// </summary>
public class ResourceAgentForAP : Resource
{
    public ResourceAgentForAP() : base(0)
    {
    }

    public override string NameText
    {
        get { return ItemHelper.GetItemName(ItemType.AP, 0); }
    }

    public override string SpriteNameText
    {
        get { return ItemHelper.GetItemSpriteName(ItemType.AP, 0); }
    }
}
