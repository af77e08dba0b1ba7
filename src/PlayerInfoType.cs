/// <summary>
/// From where a player's profile is opened; it decides the profile's buttons.
/// </summary>
public enum PlayerInfoType
{
    mine,
    subCity,
    rankInfo,
    familyEnemy,
    family,
    upperCity,
}
