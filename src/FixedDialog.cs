using UnityEngine;

/// <summary>
/// A dialog page laid out in the scene (not made by ShowDialog): a content label and a confirm
/// button that closes it.
/// </summary>
public class FixedDialog : BaseUI
{
    public UILabel contentLabel;

    public virtual void YesButtonOnClick()
    {
        SetPageVisible(false);
    }
}
