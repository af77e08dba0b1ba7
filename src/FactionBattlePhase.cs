/// <summary>
/// Phase of the faction battle: teams join (and stock their strategy props), then operate.
/// </summary>
public enum FactionBattlePhase
{
    Join,
    Operate,
}
