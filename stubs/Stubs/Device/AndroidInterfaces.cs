// Stand-in for the Android bridge (no Android device here): each call goes through AndroidJavaClass, which
// records it; the answers are what the device would give for the files of this checkout.
using System;
using System.IO;
using UnityEngine;

public class AndroidInterfaces
{
    static AndroidJavaClass Bridge { get { return new AndroidJavaClass("com.unity3d.player.UnityPlayer"); } }

    public static void CallStartSplashActivity() { Bridge.CallStatic("startSplashActivity"); }

    public static string CallGetPersistPath()
    {
        Bridge.CallStatic("getPersistPath");
        return Application.persistentDataPath;
    }

    /// <summary>The device's copier: the packaged bundles (the data ones on the first copy only) and the art zip
    /// go to the persistent folder; then it answers AssetManager.CopyAssetBundleFinish, as the native one does.</summary>
    public static void CallStartCopyAssetBundles(bool first)
    {
        Bridge.CallStatic("startCopyAssetBundles", first);
        string from = Application.streamingAssetsPath, to = CallGetPersistPath();
        foreach (var file in Directory.GetFiles(from, "*.unity3d", SearchOption.AllDirectories))
        {
            if (!first && file.Contains("DataClass")) continue;
            string copy = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy, true);
        }
        File.Copy(Path.Combine(from, "ArtBundles.zip"), Path.Combine(to, "ArtBundles.zip"), true);
        Type.GetType("AssetManager, Game").GetMethod("CopyAssetBundleFinish").Invoke(null, null);
    }

    public static long CallGetAssetsFileSize(string assetName)
    {
        Bridge.CallStatic("getAssetsFileSize", assetName);
        var file = new FileInfo(Path.Combine(Application.streamingAssetsPath, assetName));
        return file.Exists ? file.Length : 0;
    }

    public static void CallLormeVelCompleleTutorial() { Bridge.CallStatic("lormeVelCompleleTutorial"); }

    /// <summary>The payment SDK: it never pays here, and its result goes to the game server, not to the game.</summary>
    public static void CallSdkPay(string uid, string productName, int price, string order, string productId)
    {
        Bridge.CallStatic("sdkPay", uid, productName, price, order, productId);
    }

    /// <summary>The build's distribution channel; this checkout is built for none.</summary>
    public static string CallGetChannel()
    {
        Bridge.CallStatic("getChannel");
        return string.Empty;
    }

    public static void CallFacebookLogin() { Bridge.CallStatic("facebookLogin"); FacebookSdk.Login(); }

    public static bool CallIsFacebookLogin()
    {
        Bridge.CallStatic("isFacebookLogin");
        return FacebookSdk.LoggedIn;
    }

    public static void CallFacebookGetInvitableFriends() { Bridge.CallStatic("facebookGetInvitableFriends"); FacebookSdk.GetInvitableFriends(); }

    public static void CallFacebookSendInvitation(string title, string message, string ids)
    {
        Bridge.CallStatic("facebookSendInvitation", title, message, ids);
        FacebookSdk.SendInvitation(title, message, ids);
    }

    public static void CallFacebookShare(string title, string description)
    {
        Bridge.CallStatic("facebookShare", title, description);
        FacebookSdk.Share(title, description);
    }

    /// <summary>WeChat is not on this machine.</summary>
    public static bool CallIsWXInstalled()
    {
        Bridge.CallStatic("isWXInstalled");
        return false;
    }

    public static void CallShareWebpageToWX(string url, string title, string description)
    {
        Bridge.CallStatic("shareWebpageToWX", url, title, description);
    }
}
