using UnityEngine;

/// <summary>
/// Remembers on the device which once-only help tips have been shown.
/// </summary>
public class OnceHelpTipRecorder
{
    public static bool LoadShowState(OnceHelpTipKey key)
    {
        return PlayerPrefs.GetInt("OnceHelpTip_" + key, 0) == 1;
    }

    public static void SaveShowState(OnceHelpTipKey key, bool shown)
    {
        PlayerPrefs.SetInt("OnceHelpTip_" + key, shown ? 1 : 0);
        PlayerPrefs.Save();
    }
}
