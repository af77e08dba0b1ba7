using UnityEngine;

/// <summary>
/// One team of the faction battle's team page.
/// </summary>
public class FactionBattleTeamApplyItem : MonoBehaviour
{
    public UILabel inspireTotalLabel;

    /// <summary>
    /// The faction's inspiration total.
    /// </summary>
    public int InspireTotal
    {
        set { inspireTotalLabel.text = value.ToString(); }
    }
}
