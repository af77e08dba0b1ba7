using System;
using UnityEngine;

/// <summary>
/// One row of the mail list: title, sender, read state and attachment icon; a tap raises
/// Event_OnClick.
/// </summary>
public class MailItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel fromLabel;
    public UISprite readStateSprite;
    public GameObject attachmentIcon;

    public Action<MailItem> Event_OnClick;

    private MailData mailData;
    public MailData MailData
    {
        get { return mailData; }
        set
        {
            mailData = value;
            titleLabel.text = mailData.title;
            fromLabel.text = mailData.from;
            RefreshReadState();
        }
    }

    /// <summary>
    /// The envelope opens once read; the attachment icon stays while an attachment waits.
    /// </summary>
    public void RefreshReadState()
    {
        readStateSprite.spriteName = mailData.read ? "mail_read" : "mail_unread";
        attachmentIcon.SetActive(mailData.hasAttachment && !mailData.read);
    }

    public void OnClick()
    {
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
}
