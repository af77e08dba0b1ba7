/// <summary>
/// The kinds of chat row: the world's and the clan's, and the player's own in each ("my").
/// </summary>
public enum ChatType
{
    world,
    myWorld,
    family,
    myFamily,
}
