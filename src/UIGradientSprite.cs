using UnityEngine;

/// <summary>
/// A sprite tinted with a vertical gradient from TopColor to BottomColor.
/// </summary>
public class UIGradientSprite : UISprite
{
    private Color topColor = Color.white;
    private Color bottomColor = Color.white;

    public Color TopColor
    {
        get { return topColor; }
        set { topColor = value; MarkAsChanged(); }
    }

    public Color BottomColor
    {
        get { return bottomColor; }
        set { bottomColor = value; MarkAsChanged(); }
    }
}
