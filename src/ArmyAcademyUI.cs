using UnityEngine;

/// <summary>
/// The army academy page, opened from the academy.
/// </summary>
public class ArmyAcademyUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.armyAcademyUI = this;
        pageGameObject.SetActive(false);
    }
}
