/// <summary>
/// The interface's sound clips.
/// </summary>
public enum sfxClipName
{
    sfx_button_press,
}
