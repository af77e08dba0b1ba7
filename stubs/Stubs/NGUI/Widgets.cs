// NGUI replacement (not rebuilt, nothing is drawn): widgets, labels, sprites, textures, atlases and panels.
using System.Collections.Generic;
using UnityEngine;

/// <summary>What widgets and panels share: an alpha, which TweenAlpha drives.</summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    protected Color mColor = Color.white;
    protected int mWidth = 100;
    protected int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; color = c; }
    }

    public int width { get { return mWidth; } set { if (mWidth != value) { mWidth = value; MarkAsChanged(); } } }
    public int height { get { return mHeight; } set { if (mHeight != value) { mHeight = value; MarkAsChanged(); } } }

    /// <summary>NGUI rebuilds the geometry here; nothing is drawn in the replacement.</summary>
    public virtual void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Outline8 }

    string mText = "";
    int mFontSize = 16;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public int spacingX;

    public string text
    {
        get { return mText; }
        set { value = value ?? ""; if (mText != value) { mText = value; MarkAsChanged(); } }
    }

    public int fontSize { get { return mFontSize; } set { if (mFontSize != value) { mFontSize = value; MarkAsChanged(); } } }
}

public class UISprite : UIWidget
{
    UIAtlas mAtlas;
    string mSpriteName = "";

    public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } } }
    public string spriteName { get { return mSpriteName; } set { value = value ?? ""; if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } } }

    /// <summary>The atlas entry of the current sprite, or null.</summary>
    public UISpriteData GetAtlasSprite() { return mAtlas == null ? null : mAtlas.GetSprite(mSpriteName); }

    /// <summary>Sizes the sprite to its atlas entry, as NGUI does for a simple sprite.</summary>
    public void MakePixelPerfect()
    {
        var sprite = GetAtlasSprite();
        if (sprite == null) return;
        width = sprite.width;
        height = sprite.height;
    }
}

public class UITexture : UIWidget
{
    Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } } }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int width, height;
}

public class UIAtlas : MonoBehaviour
{
    List<UISpriteData> mSprites = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (var s in mSprites) if (s != null && s.name == name) return s;
        return null;
    }
}

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    float mAlpha = 1f;
    Vector2 mClipOffset;
    Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    /// <summary>Called when the clip offset moves (UIWrapContent listens).</summary>
    public OnClippingMoved onClipMove;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
            {
                mClipOffset = value;
                if (onClipMove != null) onClipMove(this);
            }
        }
    }

    /// <summary>Clip rectangle in the panel's space: center x, center y, width, height (clip offset excluded).</summary>
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

    /// <summary>The clip rectangle with the clip offset applied.</summary>
    public Vector4 finalClipRegion
    {
        get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
    }

    /// <summary>NGUI rebuilds the draw calls after these; nothing is drawn in the replacement.</summary>
    public void SetDirty() { }
    public void Invalidate(bool includeChildren) { }
}
