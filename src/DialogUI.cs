/*
 * Shows a one-time confirm dialog. Show fills in the texts, picks the buttons by ConfirmStyle and
 * stores the callbacks. Every way of closing goes through Close, which destroys the dialog and
 * then reports the choice and the closing. Show must run before any click, because the stored
 * style and callbacks decide what Close reports.
 */
using System;
using UnityEngine;

/// <summary>
/// The dialog opened by UISystem.ShowDialog (prefab Prefab/DialogUI); it is destroyed when closed.
/// </summary>
public class DialogUI : BaseUI
{
    public UILabel titleLabel;
    public UILabel contentLabel;
    public GameObject yesButton;
    public UILabel yesLabel;
    public GameObject noButton;
    public UILabel noLabel;
    public UISprite xiaoChanSprite;

    private ConfirmStyle style;
    private Action<bool> onResult;
    private Action onClosed;

    public void Show(string content, string title, ConfirmStyle style, XiaoChanStyle xiaoChanStyle,
                     Action<bool> onResult, Action onClosed, string yesText, string noText, bool topMost)
    {
        this.style = style;
        this.onResult = onResult;
        this.onClosed = onClosed;
        titleLabel.text = title ?? string.Empty;
        contentLabel.text = content;
        // Yes appears for Yes and YesNo, and No only for YesNo. NoButton hides both buttons.
        yesButton.SetActive(style != ConfirmStyle.NoButton);
        noButton.SetActive(style == ConfirmStyle.YesNo);
        // A null or empty button text falls back to the localized default.
        yesLabel.text = string.IsNullOrEmpty(yesText) ? TextManager.GetText("dialog_yes") : yesText;
        noLabel.text = string.IsNullOrEmpty(noText) ? TextManager.GetText("dialog_no") : noText;
        xiaoChanSprite.spriteName = "xiaochan_" + xiaoChanStyle;
        if (topMost)
        {
            // Moves the dialog to the end of its parent's children, after any dialogs opened
            // before it.
            transform.SetAsLastSibling();
        }
        pageGameObject.SetActive(true);
    }

    public void YesButtonOnClick()
    {
        Close(true);
    }

    public void NoButtonOnClick()
    {
        Close(false);
    }

    /// <summary>
    /// A tap beside the buttons closes only a dialog that has none.
    /// </summary>
    public void BackgroundOnClick()
    {
        if (style == ConfirmStyle.NoButton)
        {
            Close(false);
        }
    }

    private void Close(bool result)
    {
        // Deactivating first hides the dialog at once, because Destroy only removes it at the end
        // of the frame.
        gameObject.SetActive(false);
        Destroy(gameObject);
        // A dialog without buttons has no choice to report, so it skips onResult. When onResult
        // runs, it comes before onClosed.
        if (style != ConfirmStyle.NoButton && onResult != null)
        {
            onResult(result);
        }
        if (onClosed != null)
        {
            onClosed();
        }
    }
}
