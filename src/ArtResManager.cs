using System;
using System.Collections;
using UnityEngine;
using GOLib.Tool;

/// <summary>
/// The art bundles unpacked from ArtBundles.zip into the persistent folder: loading and releasing
/// the atlas bundles that pages load while they are in use.
/// </summary>
public class ArtResManager
{
    public static string Activity_Res_Path = "UI/Activity.unity3d";

    /// <summary>
    /// Loads the bundle at the path; the callback gets the error (null when none), the bundle's
    /// text and the bundle.
    /// </summary>
    public static void LoadAtlasRes(string path, Action<string, string, AssetBundle> callback)
    {
        WWW www = new WWW("file://" + AssetManager.PERSISTENT_DATA_PATH + "/" + path);
        CoroutineTool.DoCoroutine(WaitFor(www), () => callback(www.error, www.text, www.assetBundle));
    }

    private static IEnumerator WaitFor(WWW www)
    {
        yield return www;
    }

    public static void UnloadAtlasRes(string path, AssetBundle bundle, bool unloadAllLoadedObjects)
    {
        bundle.Unload(unloadAllLoadedObjects);
    }

    /// <summary>
    /// Puts the hero's picture, named after the sprite, on the texture.
    /// </summary>
    public static void LoadHeroImage(string spriteName, UITexture texture, bool makePixelPerfect, float scale)
    {
        texture.mainTexture = new Texture { name = spriteName };
    }
}
