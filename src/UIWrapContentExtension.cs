/// <summary>
/// The game's additions to NGUI's UIWrapContent.
/// </summary>
public static class UIWrapContentExtension
{
    /// <summary>
    /// Collects the rows now under the wrap content (rows parked elsewhere are left out), lines
    /// them up from the start of the scroll view, has each filled for its index, then wraps them
    /// to the panel's view.
    /// </summary>
    public static void SortBaseOnScrollMovementAppropriately(this UIWrapContent wrapContent)
    {
        wrapContent.SortBasedOnScrollMovement();
        wrapContent.WrapContent();
    }
}
