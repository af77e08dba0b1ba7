/*
 * Fills the dialog's labels, adds one attachment item per reward under the grid, then shows the
 * page. Confirm and close both hide and destroy the object, then run the callback that Show stored
 * for that button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialog listing received rewards (prefab Prefab/RewardDialog), opened by
/// UISystem.ShowRewardDialog; it is destroyed when closed.
/// </summary>
public class RewardDialog : BaseUI
{
    public UILabel titleLabel;
    public UILabel buttonLabel;
    public UILabel extraLabel;
    public UIGrid rewardGrid;

    private Action onConfirm;
    private Action onClose;

    public void Show(string title, string buttonText, List<RewardData> rewards, bool highlight, string extraText, Action onConfirm, Action onClose)
    {
        this.onConfirm = onConfirm;
        this.onClose = onClose;
        titleLabel.text = title;
        buttonLabel.text = buttonText;
        extraLabel.text = extraText;
        GameObject itemPrefab = Resources.Load("Prefab/MailAttachmentItem") as GameObject;
        foreach (RewardData reward in rewards)
        {
            NGUITools.AddChild(rewardGrid.gameObject, itemPrefab).GetComponent<MailAttachmentItem>().Reset(reward.Id, reward.Type, reward.Count, highlight);
        }
        rewardGrid.Reposition();
        pageGameObject.SetActive(true);
    }

    public void ConfirmButtonOnClick()
    {
        Close(onConfirm);
    }

    public void CloseButtonOnClick()
    {
        Close(onClose);
    }

    private void Close(Action action)
    {
        // Deactivated before Destroy, which only takes effect at the end of the frame, so the
        // dialog disappears at once. The callback runs afterwards, on a dialog that is already
        // hidden.
        gameObject.SetActive(false);
        Destroy(gameObject);
        // A null callback is allowed and is simply skipped.
        if (action != null)
        {
            action();
        }
    }
}
