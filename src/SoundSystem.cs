using UnityEngine;

/// <summary>
/// Plays the game's sounds.
/// </summary>
public class SoundSystem
{
    private static SoundSystem instance = new SoundSystem();
    public static SoundSystem Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// The clip of the interface sounds; this build has no audio device, so the clip is logged.
    /// </summary>
    public void PlayUISFX(sfxClipName clip)
    {
        Debug.Log("UI sound " + clip);
    }
}
