/// <summary>
/// A building under construction (a new one or a level-up), or finished.
/// </summary>
public enum BuildState
{
    Building,
    Built,
}
