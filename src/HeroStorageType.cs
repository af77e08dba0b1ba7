/// <summary>
/// What a hero preset's row stands for: a soldier's army or a building.
/// </summary>
public enum HeroStorageType
{
    invadeSoldier,
    building,
}
