/// <summary>
/// The game's sounds. Nothing is heard here (the player has no audio); the interface sound asked
/// for last is kept.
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

    public sfxClipName LastUISFX;

    public void PlayUISFX(sfxClipName clip)
    {
        LastUISFX = clip;
    }
}
