using UnityEngine;

/// <summary>
/// The army training page, opened from the army train house.
/// </summary>
public class ArmyTrainingUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.armyTrainingUI = this;
        pageGameObject.SetActive(false);
    }
}
