// NGUI replacement (not rebuilt): scroll views move their panel against its clip offset; SpringPanel eases a panel.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public bool disableDragIfFits;
    /// <summary>Called when a drag starts and when it ends (UICamera.currentTouch holds the touch).</summary>
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    UIPanel mPanel;
    Vector3 mMomentum = Vector3.zero;
    bool mDragStarted;

    /// <summary>The panel on the same object, added when missing (NGUI requires it).</summary>
    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>();
            return mPanel;
        }
    }

    public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

    bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
    bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

    void Awake() { mPanel = panel; }

    /// <summary>Brings the top-left corner of the content to the top-left corner of the view.</summary>
    public void ResetPosition()
    {
        if (!NGUITools.GetActive(this)) return;
        SetDragAmount(0f, 0f, false);
    }

    /// <summary>Scrolls so that x and y (0 to 1) of the room the content leaves beyond the view sit at its
    /// left and top edges.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Vector3 min, max;
        NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false, out min, out max);
        if (min.x == max.x || min.y == max.y) return;
        Vector4 clip = panel.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float ox = Mathf.Lerp(min.x + hx, max.x - hx, x);
        float oy = Mathf.Lerp(max.y - hy, min.y + hy, y);
        if (!updateScrollbars)
        {
            Vector3 pos = transform.localPosition;
            if (canMoveHorizontally) pos.x += clip.x - ox;
            if (canMoveVertically) pos.y += clip.y - oy;
            transform.localPosition = pos;
        }
        if (canMoveHorizontally) clip.x = ox;
        if (canMoveVertically) clip.y = oy;
        Vector4 cr = panel.baseClipRegion;
        panel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
    }

    /// <summary>Moves the panel by the offset, the view window the other way.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector2 co = panel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        panel.clipOffset = co;
    }

    /// <summary>A touch on the view went down (true) or up (false), as UIDragScrollView passes it on: a press
    /// stops the view; the release ends a started drag (onDragFinished).</summary>
    public void Press(bool pressed)
    {
        if (!NGUITools.GetActive(this)) return;
        if (pressed)
        {
            mMomentum = Vector3.zero;
            DisableSpring();
            mDragStarted = false;
        }
        else if (mDragStarted && onDragFinished != null) onDragFinished();
    }

    /// <summary>The pressed touch moved by UICamera.currentTouch.delta: the first move starts the drag
    /// (onDragStarted); the content follows the touch along the directions the view moves in.</summary>
    public void Drag()
    {
        if (!NGUITools.GetActive(this)) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        Vector2 delta = UICamera.currentTouch.delta;
        MoveRelative(new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f));
    }

    public void DisableSpring()
    {
        var sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    /// <summary>Starts easing the object (a panel) to the local position; the panel's clip offset follows.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        var t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = Vector3.LerpUnclamped(before, target, NGUIMath.SpringLerp(strength, RealTime.deltaTime));
        bool arrived = (after - target).magnitude < 0.1f;
        if (arrived)
        {
            after = target;
            enabled = false;
        }
        t.localPosition = after;
        var panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector3 offset = after - before;
            Vector2 co = panel.clipOffset;
            co.x -= offset.x;
            co.y -= offset.y;
            panel.clipOffset = co;
        }
        if (arrived && onFinished != null)
        {
            onFinished();
        }
    }
}
