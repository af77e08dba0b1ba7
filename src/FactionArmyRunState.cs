/// <summary>
/// Where a lane of the faction battle field is: marching in, marching in with the smoke up,
/// fighting, withdrawing.
/// </summary>
public enum FactionArmyRunState
{
    Enter,
    EnterAfterSmoke,
    Fight,
    Exit,
}
