using System;
using SimpleJson;
using UnityEngine;

/// <summary>
/// One friend in the Facebook invite list: the friend's name and a toggle that picks the friend.
/// </summary>
public class InviteFriendItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UIToggle selectToggle;

    public Action<InviteFriendItem, bool> Event_SelectChanged;

    private JsonObject friendData;
    public JsonObject FriendData
    {
        get { return friendData; }
        set
        {
            friendData = value;
            nameLabel.text = value["name"].ToString();
        }
    }

    /// <summary>
    /// Sets the toggle, which raises Event_SelectChanged when the state changes.
    /// </summary>
    public bool Selected
    {
        set { selectToggle.value = value; }
    }

    void Awake()
    {
        EventDelegate.Add(selectToggle.onChange, SelectToggleChanged);
    }

    private void SelectToggleChanged()
    {
        if (Event_SelectChanged != null)
        {
            Event_SelectChanged(this, selectToggle.value);
        }
    }
}
