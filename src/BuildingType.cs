/// <summary>
/// A building that produces or stores (its level data has an effect value), or one with a function page.
/// </summary>
public enum BuildingType
{
    produce,
    function,
}
