using System;
using UnityEngine;

/// <summary>
/// A page: its visible part is pageGameObject. Showing a page pushes it on UISystem's page stack,
/// hiding it takes it off (raising Event_QuitQueue).
/// </summary>
public class BaseUI : MonoBehaviour
{
    public GameObject pageGameObject;

    public Action<BaseUI> Event_QuitQueue;

    public bool IsVisible
    {
        get { return pageGameObject.activeSelf; }
    }

    /// <summary>
    /// Showing first pops popStackCount pages off the stack and hides the changeVisibleCount pages
    /// below; hiding shows again the changeVisibleCount pages below.
    /// </summary>
    public virtual void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        if (visible)
        {
            UISystem.PushPage(this, popStackCount, changeVisibleCount);
        }
        else
        {
            UISystem.RemovePage(this, changeVisibleCount);
        }
    }

    internal void RaiseQuitQueue()
    {
        if (Event_QuitQueue != null)
        {
            Event_QuitQueue(this);
        }
    }
}
