using UnityEngine;

/// <summary>
/// The altar page, opened from the altar.
/// </summary>
public class AltarUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.altarUI = this;
        pageGameObject.SetActive(false);
    }
}
