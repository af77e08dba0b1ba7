using System.Collections.Generic;

/// <summary>
/// The page of the player's vassals (sub-cities).
/// </summary>
public class VassalsUI : BaseUI
{
    public List<Vassal> vassals = new List<Vassal>();

    void Start()
    {
        UISystem.Instance.vassalsUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// A vassal set free no longer pays tribute: it leaves the list.
    /// </summary>
    public void BootOutVassal(Vassal vassal)
    {
        vassals.Remove(vassal);
    }
}
