/// <summary>
/// Worker kinds, numbered 1 to 4, with no value for 0.
/// </summary>
public enum WorkerId
{
    Civilian = 1,
    Farmer = 2,
    Woodcutter = 3,
    Mason = 4,
}
