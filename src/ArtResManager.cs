using UnityEngine;

/// <summary>
/// The game's art: pictures load by their sprite name (nothing is drawn in the stand-in).
/// </summary>
public class ArtResManager
{
    /// <summary>
    /// Puts the hero's picture on the texture.
    /// </summary>
    public static void LoadHeroImage(string spriteName, UITexture texture, bool makePixelPerfect, float scale)
    {
        texture.mainTexture = new Texture { name = spriteName };
    }
}
