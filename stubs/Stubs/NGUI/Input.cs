// NGUI replacement (not rebuilt): EventDelegate, the controls that fire it (a tap is OnClick()), and UICamera's touch.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A call to run later: a script and the name of its method (a copied object's delegate points
/// into the copy), or, when the callback has no script behind it, the callback itself.</summary>
public class EventDelegate
{
    public delegate void Callback();

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCachedCallback;
    bool mRawDelegate;
    /// <summary>Removed from its list once it has run.</summary>
    public bool oneShot;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public bool isValid
    {
        get { return mRawDelegate ? mCachedCallback != null : mTarget != null && !string.IsNullOrEmpty(mMethodName); }
    }

    public void Set(Callback call)
    {
        mTarget = call == null ? null : call.Target as MonoBehaviour;
        if (ReferenceEquals(mTarget, null))
        {
            mRawDelegate = true;
            mCachedCallback = call;
            mMethodName = null;
        }
        else
        {
            mRawDelegate = false;
            mCachedCallback = null;
            mMethodName = call.Method.Name;
        }
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        mCachedCallback = null;
        mRawDelegate = false;
    }

    /// <summary>Runs the call; false when there is nothing to run (a destroyed script, an unknown method).</summary>
    public bool Execute()
    {
        if (mRawDelegate)
        {
            if (mCachedCallback == null) return false;
            mCachedCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MethodInfo method = null;
        for (var t = mTarget.GetType(); t != null && method == null; t = t.BaseType)
            method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                null, Type.EmptyTypes, null);
        if (method == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        try { method.Invoke(mTarget, null); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback callback)
        {
            if (mRawDelegate) return callback.Equals(mCachedCallback);
            return ReferenceEquals(mTarget, callback.Target) && mMethodName == callback.Method.Name;
        }
        if (obj is EventDelegate del)
        {
            if (mRawDelegate || del.mRawDelegate) return mRawDelegate == del.mRawDelegate && Equals(mCachedCallback, del.mCachedCallback);
            return ReferenceEquals(mTarget, del.mTarget) && mMethodName == del.mMethodName;
        }
        return false;
    }

    public override int GetHashCode() { return mMethodName == null ? 0 : mMethodName.GetHashCode(); }

    /// <summary>Runs every delegate of the list in order; a one-shot one is removed after it runs. An
    /// exception is logged and the next delegate still runs.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            var del = list[i];
            if (del != null)
            {
                try { del.Execute(); }
                catch (Exception e) { Engine.Report(e); }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    /// <summary>Adds the callback unless the list already holds it; returns the list's delegate for it.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null)
        {
            Debug.LogWarning("Attempting to add a callback to a list that's null");
            return null;
        }
        foreach (var existing in list)
            if (existing != null && existing.Equals(callback)) return existing;
        var del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (ev.mRawDelegate || ev.mTarget == null || string.IsNullOrEmpty(ev.mMethodName))
        {
            Add(list, ev.mCachedCallback, oneShot);
            return;
        }
        if (list == null)
        {
            Debug.LogWarning("Attempting to add a callback to a list that's null");
            return;
        }
        foreach (var existing in list)
            if (existing != null && existing.Equals(ev)) return;
        list.Add(new EventDelegate(ev.mTarget, ev.mMethodName) { oneShot = oneShot });
    }
}

public class UIButton : MonoBehaviour
{
    /// <summary>The button whose onClick is running.</summary>
    public static UIButton current;

    /// <summary>The object NGUI recolours for the button's states (nothing is drawn here).</summary>
    public GameObject tweenTarget;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>A disabled button ignores taps; NGUI switches its collider, here the component is switched.</summary>
    public bool isEnabled { get { return enabled; } set { enabled = value; } }

    /// <summary>A tap on the button: runs onClick when the button is enabled and active.</summary>
    public void OnClick()
    {
        if (current != null || !isEnabled || !gameObject.activeInHierarchy) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>A tap on the object: runs onClick.</summary>
    public void OnClick()
    {
        if (current != null || !isActiveAndEnabled) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive;

    /// <summary>The checked state; a change runs onChange.</summary>
    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value) return;
            mIsActive = value;
            var before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }
}

public class UISlider : MonoBehaviour
{
    /// <summary>The slider whose onChange is running.</summary>
    public static UISlider current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    float mValue = 1f;

    /// <summary>The position, 0 to 1; a change on an active slider runs onChange.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val) return;
            mValue = val;
            if (current != null || !NGUITools.GetActive(this)) return;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }
}

public class UIInput : MonoBehaviour
{
    /// <summary>The input whose onChange is running.</summary>
    public static UIInput current;

    /// <summary>Shows the value, or the default text when the value is empty.</summary>
    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string mValue = "";
    string mDefaultText = "";

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            UpdateLabel();
            if (current != null) return;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }

    void UpdateLabel()
    {
        if (label != null) label.text = mValue.Length == 0 ? mDefaultText : mValue;
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>A touch (or the mouse): how far it moved.</summary>
    public class MouseOrTouch
    {
        public Vector2 delta;
        public Vector2 totalDelta;
    }

    /// <summary>The touch being handled. No touches are read here: callers and tests fill it in.</summary>
    public static MouseOrTouch currentTouch = new MouseOrTouch();
}
