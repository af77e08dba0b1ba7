public enum sfxClipName
{
    sfx_button_press,
}
