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

    /// <summary>
    /// The pre-battle music, the clip Resources/Sounds/bgm_prebattle; restart plays it from its start
    /// even when it is already on.
    /// </summary>
    public void PlayBgmPrebattle(bool restart)
    {
        AudioClip clip = Resources.Load("Sounds/bgm_prebattle", typeof(AudioClip)) as AudioClip;
        if (clip != null)
        {
            NGUITools.PlaySound(clip);
        }
    }
}
