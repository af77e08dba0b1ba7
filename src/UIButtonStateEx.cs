using UnityEngine;

/// <summary>
/// A button that stays pressed (a selected tab) until it is released.
/// </summary>
public class UIButtonStateEx : MonoBehaviour
{
    public UISprite background;

    private bool press;

    public bool Press
    {
        get { return press; }
        set
        {
            press = value;
            background.spriteName = press ? "button_pressed" : "button_normal";
        }
    }
}
