/// <summary>
/// The sound effects by clip name.
/// </summary>
public enum sfxClipName
{
    sfx_button_press,
    sfx_battle1_1,
}
