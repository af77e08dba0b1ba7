/// <summary>
/// The game's sounds.
/// </summary>
public class SoundSystem
{
    private static SoundSystem instance = new SoundSystem();
    public static SoundSystem Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Plays an interface sound effect; the engine's stand-in has no audio, so nothing is heard.
    /// </summary>
    public void PlayUISFX(sfxClipName clip)
    {
    }
}
