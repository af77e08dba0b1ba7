/// <summary>
/// The settings, opened from the player's own profile.
/// </summary>
public class SettingContent : BaseUI
{
}
