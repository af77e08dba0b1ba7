/// <summary>
/// Prop ids; the renaming prop is number 1.
/// </summary>
public enum PropId
{
    RenamingProp = 1,
}
