using UnityEngine;

/// <summary>
/// Hot fix switch sent with the data version; the hot fix data loads only when it is on.
/// </summary>
public class HotFixTool
{
    public static bool enableHotFix = false;

    public static void LoadHotFixDatas()
    {
        if (!enableHotFix)
        {
            return;
        }
        Debug.Log("HotFixTool: hot fix enabled, no hot fix data in this version");
    }
}
