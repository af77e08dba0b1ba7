/// <summary>
/// Resource ids; their numbers build text keys and sprite names.
/// </summary>
public enum ResourceId
{
    Food = 1,
    Wood = 2,
    Stone = 3,
    Money = 4,
    Diamond = 5,
    Brick = 6,
    SweepCard = 7,
    SoulEssence = 8,
}
