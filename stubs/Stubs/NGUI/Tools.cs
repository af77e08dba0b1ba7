// NGUI replacement (not rebuilt): NGUITools, RealTime, and the bounds and spring arithmetic of layouts and scrolling.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty object under the parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        Attach(go, parent);
        return go;
    }

    /// <summary>A copy of the prefab under the parent, at its origin with unit scale, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab);
        if (go != null) Attach(go, parent);
        return go;
    }

    static void Attach(GameObject go, GameObject parent)
    {
        if (parent == null) return;
        var t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

    /// <summary>Plays a clip on the UI's audio source; there is no audio device here, so nothing is heard.</summary>
    public static void PlaySound(AudioClip clip) { }
}

/// <summary>Time that ignores Time.timeScale, as NGUI's animations use it.</summary>
public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

static class NGUIMath
{
    /// <summary>The rectangle covering the widgets under content (content included), in relativeTo's space.
    /// False when there is no widget; min and max are then the content's origin.</summary>
    internal static bool CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive,
        out Vector3 min, out Vector3 max)
    {
        bool found = false;
        min = max = relativeTo.InverseTransformPoint(content.position);
        foreach (var w in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && !w.enabled) continue;
            var wt = w.transform;
            var a = relativeTo.InverseTransformPoint(wt.TransformPoint(new Vector3(-w.width * 0.5f, -w.height * 0.5f)));
            var b = relativeTo.InverseTransformPoint(wt.TransformPoint(new Vector3(w.width * 0.5f, w.height * 0.5f)));
            if (!found) { min = a; max = a; found = true; }
            min = new Vector3(Mathf.Min(min.x, Mathf.Min(a.x, b.x)), Mathf.Min(min.y, Mathf.Min(a.y, b.y)), Mathf.Min(min.z, Mathf.Min(a.z, b.z)));
            max = new Vector3(Mathf.Max(max.x, Mathf.Max(a.x, b.x)), Mathf.Max(max.y, Mathf.Max(a.y, b.y)), Mathf.Max(max.z, Mathf.Max(a.z, b.z)));
        }
        return found;
    }

    /// <summary>NGUI's frame-rate independent spring: the share of the way covered in deltaTime.</summary>
    internal static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float step = 0.001f * strength, cumulative = 0f;
        for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, step);
        return cumulative;
    }
}
