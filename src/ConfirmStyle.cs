/// <summary>
/// Buttons of a dialog: Yes only, Yes and No, or none (a tap anywhere closes it).
/// </summary>
public enum ConfirmStyle
{
    Yes,
    YesNo,
    NoButton,
}
