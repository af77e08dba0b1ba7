/*
 * Plays a short popup for one resource change. Enabling the object resets its position, scales it
 * from double size down to normal and fades it in. It then drifts up 200 units while fading out
 * and deactivates itself.
 */
using UnityEngine;

public class ResourceChangeItem : MonoBehaviour
{
    public UISprite resourceSprite;
    public UILabel changeNumberLabel;
    public UILabel nameLabel;

    void Start () 
    {
    }
    
    void Update () 
    {
    }

    void OnEnable()
    {
        transform.localPosition = Vector3.zero;

        TweenScale ts = TweenScale.Begin(gameObject, 0.5f, Vector3.one);
        ts.from = Vector3.one * 2.0f;
        ts.method = UITweener.Method.EaseOutBack;

        TweenAlphaAddon ta = TweenAlphaAddon.Begin(gameObject, 0.3f, 1.0f);
        ta.delay = 0;
        ta.from = 0.0f;

        // Registered as a one-shot handler, so it is removed from onFinished after it fires once.
        EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(AlphaAnimShowFinish), true);
    }

    void AlphaAnimShowFinish()
    {
        TweenPosition tp = TweenPosition.Begin(gameObject, 1.5f, new Vector3(0.0f, 200.0f, 0.0f));
        tp.delay = 0.1f;

        TweenAlphaAddon ta = TweenAlphaAddon.Begin(gameObject, 1.5f, 0.0f);
        ta.delay = 0.1f;

        EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(AlphaAnimHideFinish), true);
    }
    
    void AlphaAnimHideFinish()
    {
        gameObject.SetActive(false);
    }

    public void SetChangeData(Resource resource, int changeNumber)
    {
        resourceSprite.spriteName = resource.SpriteNameText;
        resourceSprite.MakePixelPerfect();
        // The format always shows a sign: 5 gives "+5", -3 gives "-3" and 0 gives "+0".
        changeNumberLabel.text = changeNumber.ToString("+0;-0");

        nameLabel.text = resource.NameText;
    }
}
