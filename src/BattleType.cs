/// <summary>
/// The kinds of battle the pre-battle and battle pages handle.
/// </summary>
public enum BattleType
{
    None,
    Tutorial,
    AttackCity,
    Invade,
    PK,
    PreAttackCity,
    FamilyFightTeam,
    FamilyArena,
    AttackRobber,
    RelicExploration,
}
