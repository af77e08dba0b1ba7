/// <summary>
/// Why an AdjustNumberControl refused a press.
/// </summary>
public enum AlertMsg
{
    InputReachLowerLimitAndDoNothing,
    OutputReachUpperLimitAndDoNothing,
}
