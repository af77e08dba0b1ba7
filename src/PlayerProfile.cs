/*
 * Reads and writes three values in Unity PlayerPrefs under fixed keys. Each Load returns a default
 * when its key is absent: an empty name, notification id 0, or false.
 */
using UnityEngine;

/// <summary>
/// Values kept on the device between runs.
/// </summary>
public class PlayerProfile
{
    public static string LoadCachedUserName()
    {
        return PlayerPrefs.GetString("CachedUserName", string.Empty);
    }

    public static void SaveCachedUserName(string userName)
    {
        PlayerPrefs.SetString("CachedUserName", userName);
    }

    public static int LoadAndroidNotificationID()
    {
        return PlayerPrefs.GetInt("AndroidNotificationID", 0);
    }

    public static void SaveAndroidNotificationID(int id)
    {
        PlayerPrefs.SetInt("AndroidNotificationID", id);
    }

    public static bool LoadHideEmptyHeroGroupState()
    {
        // PlayerPrefs has no bool, so the state is stored as 1 or 0; any other stored number reads
        // as false.
        return PlayerPrefs.GetInt("HideEmptyHeroGroup", 0) == 1;
    }

    public static void SaveHideEmptyHeroGroupState(bool hide)
    {
        PlayerPrefs.SetInt("HideEmptyHeroGroup", hide ? 1 : 0);
    }
}
