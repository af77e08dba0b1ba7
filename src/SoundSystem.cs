/// <summary>
/// The game's sounds. Nothing is heard off the device.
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
}
