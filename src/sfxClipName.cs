/// <summary>
/// The interface's sound effects.
/// </summary>
public enum sfxClipName
{
    sfx_button_press,
    sfx_number_change,
}
