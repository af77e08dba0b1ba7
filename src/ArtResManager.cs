using UnityEngine;

/// <summary>
/// The art loaded at run time.
/// </summary>
public class ArtResManager
{
    /// <summary>
    /// Puts a hero's picture on the texture (the picture is only its name: no art is drawn).
    /// </summary>
    public static void LoadHeroImage(string imageName, UITexture target, bool makePixelPerfect, float scale)
    {
        target.mainTexture = new Texture { name = imageName };
    }
}
