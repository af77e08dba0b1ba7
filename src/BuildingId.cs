/// <summary>
/// Building kinds; Building forms its text keys and data lookups from these numbers.
/// </summary>
public enum BuildingId
{
    Field = 1,
    Mill = 2,
    WoodField = 3,
    RockField = 4,
    StoreHouse = 5,
    House = 6,
    Tower = 7,
    Wall = 8,
    Altar = 9,
    ArmyAcademy = 10,
    ArmyTrainHouse = 11,
    HeroTrainHouse = 12,
    MedicalHouse = 13,
    PostHouse = 14,
}
