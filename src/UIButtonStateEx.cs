using UnityEngine;

/// <summary>
/// A button shown in one of two states: Press on is the usable look, off the greyed one.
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
            background.spriteName = press ? "button_press" : "button_grey";
        }
    }
}
