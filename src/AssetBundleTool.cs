using UnityEngine;

namespace GOLib.DynamicResource
{
    /// <summary>
    /// Paths of the asset bundles packaged with the game.
    /// </summary>
    public class AssetBundleTool
    {
        /// <summary>
        /// The WWW URL of a bundle under the packaged streaming assets.
        /// </summary>
        public static string GetAssetBundleFullPath(string relativePath)
        {
            return "file://" + Application.streamingAssetsPath + "/" + relativePath;
        }
    }
}
