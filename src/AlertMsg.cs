/// <summary>
/// Why an AdjustNumberControl step was refused.
/// </summary>
public enum AlertMsg
{
    InputReachLowerLimitAndDoNothing,
    OutputReachUpperLimitAndDoNothing,
}
