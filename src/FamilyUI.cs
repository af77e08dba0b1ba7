using System;
using UnityEngine;
using SimpleJson;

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
    /// Showing the page loads the player's clan again, so its members and ranks follow an expel,
    /// an appoint or a handover, and lists the arena's battles.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            NetworkManager.GetFamilyInfo(GetFamilyInfoFinish);
            familyArenaContent.GetBattleResult();
        }
    }

    private void GetFamilyInfoFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
        {
            Player.Family = Family.Load((JsonObject)data["family"]);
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
