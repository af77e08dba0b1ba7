/// <summary>
/// Kind of a resource in the resource table; money and diamonds are bought, not gathered.
/// </summary>
public enum ResourceType
{
    Normal,
    Money,
    Diamond,
}
