using UnityEngine;

/// <summary>
/// The army group page, from which the robbers are attacked.
/// </summary>
public class ArmyGroupUI : BaseUI
{
    public GameObject robberButtonShake;

    void Start()
    {
        UISystem.Instance.armyGroupUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// The robber button shakes while robbers are alive.
    /// </summary>
    public void CheckButtonShakeNotify()
    {
        robberButtonShake.SetActive(GameSystem.HasRobberAlive());
    }
}
