/// <summary>
/// The clan page.
/// </summary>
public class FamilyUI : BaseUI
{
    /// <summary>
    /// True while one of its fight logs is replayed.
    /// </summary>
    public bool ShowPkLog;
}
