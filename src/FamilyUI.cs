using UnityEngine;

/// <summary>
/// The clan page; its arena part is familyArenaContent.
/// </summary>
public class FamilyUI : BaseUI
{
    public FamilyArenaContent familyArenaContent;

    /// <summary>
    /// True while one of its fight logs is replayed.
    /// </summary>
    public bool ShowPkLog;

    void Start()
    {
        UISystem.Instance.familyUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        familyArenaContent.Init();
    }

    /// <summary>
    /// Showing the page lists the arena's battles.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            familyArenaContent.GetBattleResult();
        }
    }

    /// <summary>
    /// Whether the player's rank in the clan allows it.
    /// </summary>
    public bool CheckHasPermission(FamilyPermission permission)
    {
        FamilyMember me = Player.Family.GetMember(Player.UID);
        return me != null && me.HasPermission(permission);
    }

    /// <summary>
    /// The emblem chosen for the clan: an icon id, or 999999 for the typed character.
    /// </summary>
    public int SelectedFamilyIconId { get; set; }
    public string SelectedFamilyIconString { get; set; }
}
