/// <summary>
/// The game's sounds: the effects and the background music by clip name. The engine's stand-in
/// has no audio, so nothing is heard.
/// </summary>
public class SoundSystem
{
    private static SoundSystem instance;
    public static SoundSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SoundSystem();
            }
            return instance;
        }
    }

    public void PlayUISFX(sfxClipName clip)
    {
    }

    /// <summary>
    /// The pre-battle music; restart plays it from its start even when it is already on.
    /// </summary>
    public void PlayBgmPrebattle(bool restart)
    {
    }
}
