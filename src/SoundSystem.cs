using UnityEngine;

/// <summary>
/// Plays the UI sound effects, the clips Resources/Sounds/&lt;name&gt;; a clip that is not shipped stays
/// silent.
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

    public void PlayUISFX(sfxClipName clipName)
    {
        AudioClip clip = Resources.Load("Sounds/" + clipName, typeof(AudioClip)) as AudioClip;
        if (clip != null)
        {
            NGUITools.PlaySound(clip);
        }
    }
}
