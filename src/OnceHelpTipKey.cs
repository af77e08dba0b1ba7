/// <summary>
/// The help tips shown only once.
/// </summary>
public enum OnceHelpTipKey
{
    invade,
    robber,
}
