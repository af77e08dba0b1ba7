/*
 * A UITweener that gives every widget under its object, inactive ones included, the same alpha.
 */
using UnityEngine;

/// <summary>
/// Fades every widget under the object together (NGUI's TweenAlpha fades one).
/// </summary>
public class TweenAlphaAddon : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float alpha = Mathf.Lerp(from, to, factor);
        // The widgets are searched again on each update, so widgets added during the tween also
        // fade.
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
        {
            widget.alpha = alpha;
        }
    }

    public static TweenAlphaAddon Begin(GameObject go, float duration, float alpha)
    {
        TweenAlphaAddon comp = Begin<TweenAlphaAddon>(go, duration);
        UIWidget widget = go.GetComponentInChildren<UIWidget>();
        // The fade starts from the first active widget's alpha, or 1 when there is none; from 0.4
        // to 1 gives 0.7 at factor 0.5.
        comp.from = widget != null ? widget.alpha : 1f;
        comp.to = alpha;
        return comp;
    }
}
