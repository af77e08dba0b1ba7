/// <summary>
/// What stands on a relic exploration tile (the server's tile type); the enemy kinds are the
/// bandits and the boss, other numbers are treasures drawn as sprites.
/// </summary>
public enum RelicType
{
    Bandit = 1,
    BigBandit = 2,
    Boss = 3,
}
