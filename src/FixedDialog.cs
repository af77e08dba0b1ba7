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

    /// <summary>
    /// Laid out in the scene, the dialog waits hidden until it is shown.
    /// </summary>
    void Start()
    {
        pageGameObject.SetActive(false);
    }
}
