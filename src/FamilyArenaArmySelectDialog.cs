/*
 * Fetches the family arena army list from the server, shows one item per player army, and sends
 * the chosen armies back. The get callback fills mPlayerArmyList and then rebuilds items, the
 * confirm button and the tip, in that order. mPosList is a shared table of position slots that
 * RequestPos and CancelPos hand out and free. ConfirmOnClick collects every army whose pos is
 * above zero, and the set callback marks the selection as done. Once mHasSelected is true,
 * CanSelect returns false and the button no longer reflects a pressable state.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class FamilyArenaArmySelectDialog : BaseUI
{
    public UIScrollView scrollView;
    public UIGrid grid;
    public UILabel tipLabel;
    public UIButtonStateEx confirmButton;
    public Transform recycle;

    GameObject mPlayerArmyItemPrefab;
    /// <summary>
    /// Becomes true when the server reports any army already placed, or after a successful submit,
    /// and then blocks further selection.
    /// </summary>
    bool mHasSelected = false;
    List<FamilyArenaPlayerArmyItem> mUsedPlayerArmyItemList = new List<FamilyArenaPlayerArmyItem>();
    List<FamilyArenaPlayerArmyItem> mRecycledPlayerArmyItemList = new List<FamilyArenaPlayerArmyItem>();
    /// <summary>
    /// Parsed server data, index-aligned with mUsedPlayerArmyItemList once RefreshItems has run.
    /// </summary>
    List<FamilyArenaPlayerArmy> mPlayerArmyList = new List<FamilyArenaPlayerArmy>();
    /// <summary>
    /// One flag per slot, FAMILY_ARENA_ARMY_COUNT long; entry i being true means position i + 1 is
    /// taken.
    /// </summary>
    List<bool> mPosList = new List<bool>();
    Dictionary<int, int> mLastUidToPosDict = new Dictionary<int, int>();

    public void Init() 
    {
        mPlayerArmyItemPrefab = Resources.Load("Prefab/FamilyArenaPlayerArmyItem") as GameObject;

        // The page stays hidden until the server data arrives and the callback shows it.
        pageGameObject.SetActive(false);

        UpdateTip();
    }

    //隐藏页面
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    /// <summary>
    /// 显示对话框
    /// </summary>
    public void ShowDialog()
    {
        GetArmySelectInfo();
    }

    /// <summary>
    /// 获取数据
    /// </summary>
    public void GetArmySelectInfo()
    {
        NetworkManager.GetFamilyArenaArmySelect(GetFamilyArenaArmySelectCallback);
    }

    void GetFamilyArenaArmySelectCallback(JsonObject data)
    {
        int errorcode = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyArenaArmySelectCallback --------------- with code:{0} data:{1}", errorcode, data));
        // On any other code nothing is changed, and the page is not shown.
        if (errorcode == NetworkManager.CODE_OK)
        {
            mPlayerArmyList.Clear();
            // Reset before parsing so a troop with pos above zero can mark the selection as
            // already made.
            mHasSelected = false;
            
            JsonArray playerDataArr = data["troop"] as JsonArray;
            for (int i = 0; i < playerDataArr.Count; i++)
            {
                JsonObject troopData = playerDataArr[i] as JsonObject;

                FamilyArenaPlayerArmy playerArmy = new FamilyArenaPlayerArmy();
                playerArmy.fightingPower = Convert.ToInt64(troopData["power"]);
                playerArmy.headIcon = Convert.ToInt32(troopData["icon"]);
                playerArmy.uid = Convert.ToInt32(troopData["uid"]);
                playerArmy.playerName = Convert.ToString(troopData["nick"]);
                playerArmy.pos = Convert.ToInt32(troopData["pos"]);
                if (playerArmy.pos > 0)
                {
                    mHasSelected = true;
                }

                mPlayerArmyList.Add(playerArmy);
            }
            

            SetPageVisible(true);
            RefreshItems();
            UpdateConfirmButton();
            UpdateTip();
        }
    }

    void RefreshItems() 
    {
        // Grows or shrinks the item pool to exactly one item per army, so the index loop below
        // lines items up with mPlayerArmyList.
        PrefabHelper.AdjustPrefabItemCount<FamilyArenaPlayerArmyItem>(mPlayerArmyList.Count, recycle, grid.transform, mUsedPlayerArmyItemList, mRecycledPlayerArmyItemList, mPlayerArmyItemPrefab);
        
        // The slot table is rebuilt before the items are reset, so any slot claimed through
        // RequestPos during the resets starts from an empty table.
        mPosList.Clear();
        for (int i = 0; i < Constant.FAMILY_ARENA_ARMY_COUNT; i++)
        {
            mPosList.Add(false);
        }

        for (int i = 0; i < mUsedPlayerArmyItemList.Count; i++)
        {
            mUsedPlayerArmyItemList[i].Reset(mPlayerArmyList[i]);
        }
        
        grid.Reposition();
        scrollView.ResetPosition();
    }

    public void CloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    public void ConfirmOnClick()
    {
        if (CanSelect())
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

            List<int> uidList = new List<int>();
            List<int> posList = new List<int>();
            // uidList and posList are built in the same order, so entry k of each describes the
            // same army.
            for (int i = 0; i < mPlayerArmyList.Count; i++)
            {
                if (mPlayerArmyList[i].pos > 0)
                {
                    uidList.Add(mPlayerArmyList[i].uid);
                    posList.Add(mPlayerArmyList[i].pos);
                }
            }
            
            // All slots must be filled before sending; for example, if the constant were 5 and
            // only three armies had a position, the message is shown and no request is made.
            if (uidList.Count < Constant.FAMILY_ARENA_ARMY_COUNT)
            {
                UISystem.ShowDialog(string.Format(LocalizationTool.GetText("family_arena_require_army_count_"), Constant.FAMILY_ARENA_ARMY_COUNT));
            }
            else
            {
                NetworkManager.SetFamilyArenaArmySelect(uidList, posList, SetFamilyArenaArmySelectCallback);
            }
        }
    }

    void SetFamilyArenaArmySelectCallback(JsonObject data)
    {
        int errorcode = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SetFamilyArenaArmySelectCallback --------------- with code:{0} data:{1}", errorcode, data));
        if (errorcode == NetworkManager.CODE_OK)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("set_fa_army_select_success"));
            // Locks the dialog so the same selection is not submitted twice.
            mHasSelected = true;
            UpdateConfirmButton();
        }
    }

    /// <summary>
    /// Claims the lowest free slot and returns its 1-based position, so slot index 0 gives position
    /// 1; returns 0 when every slot is taken, which callers can treat as no position.
    /// </summary>
    public int RequestPos()
    {
        for (int i = 0; i < mPosList.Count; i++)
        {
            if (!mPosList[i])
            {
                mPosList[i] = true;
                return i + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Frees the slot for a 1-based position and always zeroes the caller's variable through ref; a
    /// pos of 0 or one out of range only zeroes it.
    /// </summary>
    public void CancelPos(ref int pos)
    {
        int index = pos - 1;
        if (index >= 0 && index < mPosList.Count)
        {
            mPosList[index]  = false;
        }
        pos = 0;
    }

    void UpdateConfirmButton()
    {
        if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.joinFamilyArena))
        {
            confirmButton.gameObject.SetActive(true);
            // The button stays visible for permitted members, but its Press state follows
            // CanSelect.
            confirmButton.Press = CanSelect();
        }
        else
        {
            confirmButton.gameObject.SetActive(false);
        }
    }

    void UpdateTip()
    {
        if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.joinFamilyArena))
        {
            tipLabel.text = LocalizationTool.GetText("need_fa_army_count");
        }
        else
        {
            tipLabel.text = LocalizationTool.GetText("who_can_select_fa_army");
        }
    }

    public bool CanSelect()
    {
        // Needs all three: nothing selected yet, the arena in the joining state, and the
        // joinFamilyArena permission.
        return !mHasSelected && UISystem.Instance.familyUI.familyArenaContent.FamilyArenaState == FamilyArenaState.joining && UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.joinFamilyArena);
    }

}
