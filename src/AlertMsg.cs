/// <summary>
/// Why an AdjustNumberControl press did nothing.
/// </summary>
public enum AlertMsg
{
    PRESS_AT_MAX_OR_MIN,
    AdjustNumberResumed,
    InputReachLowerLimitAndDoNothing,
    OutputReachUpperLimitAndDoNothing,
}
