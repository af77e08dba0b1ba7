using UnityEngine;

/// <summary>
/// The arrows telling that there are pages before and after the one shown.
/// </summary>
public class ArrowIndicatorItem : MonoBehaviour
{
    public UISprite previousArrow;
    public UISprite nextArrow;

    public void UpdateArrow(bool hasPrevious, bool hasNext)
    {
        previousArrow.gameObject.SetActive(hasPrevious);
        nextArrow.gameObject.SetActive(hasNext);
    }
}
