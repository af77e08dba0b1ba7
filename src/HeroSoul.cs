/// <summary>
/// The shards (souls) of one hero that the player holds; the count is kept by its resource.
/// </summary>
public class HeroSoul
{
    public HeroId Id;
    public Resource Resource;

    public HeroSoul(HeroId id, Resource resource)
    {
        Id = id;
        Resource = resource;
    }

    public int Count
    {
        get { return Resource.ResourceCount; }
        set { Resource.ResourceCount = value; }
    }

    /// <summary>
    /// The hero these shards belong to.
    /// </summary>
    public Hero Hero
    {
        get { return GameSystem.Heros[Id]; }
    }
}
