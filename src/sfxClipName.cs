/// <summary>
/// The UI sound effects; each is the clip Resources/Sounds/&lt;name&gt;.
/// </summary>
public enum sfxClipName
{
    sfx_button_press,
    sfx_number_change,
    sfx_battle1_1,
    sfx_page_1,
    sfx_page_2,
}
