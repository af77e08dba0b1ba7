/// <summary>
/// A prop (item) the player holds; its count is kept by its resource.
/// </summary>
public class Prop
{
    public PropId Id;
    public Resource Resource;

    public Prop(PropId id, Resource resource)
    {
        Id = id;
        Resource = resource;
    }

    public int PropCount
    {
        get { return Resource.ResourceCount; }
        set { Resource.ResourceCount = value; }
    }
}
