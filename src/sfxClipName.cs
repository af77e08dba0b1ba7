/// <summary>
/// The sound effects of the interface.
/// </summary>
public enum sfxClipName
{
    sfx_button_press,
}
