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
}
