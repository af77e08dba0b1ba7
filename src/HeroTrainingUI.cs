using UnityEngine;

/// <summary>
/// The hero training page, opened from the hero train house.
/// </summary>
public class HeroTrainingUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.heroTrainingUI = this;
        pageGameObject.SetActive(false);
    }
}
