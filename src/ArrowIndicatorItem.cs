using UnityEngine;

/// <summary>
/// The arrows beside a paged or scrolled list that tell there is more to the left or right.
/// </summary>
public class ArrowIndicatorItem : MonoBehaviour
{
    public GameObject leftArrow;
    public GameObject rightArrow;

    public void UpdateArrow(bool showLeft, bool showRight)
    {
        leftArrow.SetActive(showLeft);
        rightArrow.SetActive(showRight);
    }
}
