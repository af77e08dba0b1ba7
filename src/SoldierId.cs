/// <summary>
/// Soldier kinds; Soldier puts the number into its text and sprite names.
/// </summary>
public enum SoldierId
{
    None = 0,
    Infantry = 1,
    Archer = 2,
    Cavalry = 3,
}
