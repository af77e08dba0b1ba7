/*
 * Lets the player give their family arena troops battle positions and heroes, then sends that
 * lineup once. ShowDialog fetches the troop config the first time and caches it in mSoldierList;
 * later calls only redraw. RefreshItems pairs each soldier with the row at the same index. Rows
 * claim and release position numbers through RequestPos and CancelPos, which share mPosArray.
 * ConfirmConfigOnClick sends the lineup only when every row holds a position, and a successful
 * send sets mHasConfiged, which locks the dialog just as a server reply marked as signed does.
 */
using System;
using SimpleJson;
using UnityEngine;
using System.Collections.Generic;

public class FamilyArenaArmyConfigDialog : BaseUI
{
	public UIGrid grid;

    public List<FamilyArenaArmyGroupItem> armyGroupItemList = new List<FamilyArenaArmyGroupItem>();

	public UIButtonStateEx confirmConfigButton;

    public UIButtonStateEx autoConfigHeroButton;

    /// <summary>
    /// Null until the first successful fetch, which GetFamilyArenaArmyConfig uses to choose between
    /// fetching and redrawing. Index i lines up with armyGroupItemList[i].
    /// </summary>
    private List<Soldier> mSoldierList;

    private bool mHasConfiged;

    public bool HasConfig
    {
        get { return mHasConfiged; }
    }

    /// <summary>
    /// Slot i set to true means position i+1 is taken, giving positions 1 to 5. A position of 0
    /// means none.
    /// </summary>
    private bool[] mPosArray = new bool[5];
	
	
	public void Init ()
    {
        for (int i = 0; i < mPosArray.Length; i++)
        {
            mPosArray[i] = false;
        }

        pageGameObject.SetActive(false);
	}

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }


    public void ShowDialog()
    {

        GetFamilyArenaArmyConfig();
    }
	
    public void CloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    public void AutoConfigHeroOnClick()
    {
        // Same condition as CanConfig, so a locked dialog ignores the click.
        if (HasConfig ||
            UISystem.Instance.familyUI.familyArenaContent.FamilyArenaState != FamilyArenaState.joining)
        {
            return;
        }

        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Each soldier's storage, its own included, is passed as the list of other storages for
        // every auto choice.
        List<IHeroStorage> otherHeroStorageList = new List<IHeroStorage>();
        for (int i = 0; i < mSoldierList.Count; i++)
        {
            otherHeroStorageList.Add(mSoldierList[i].TempSoldierStorage);
        }

        for (int i = 0; i < mSoldierList.Count; i++)
        {
            UISystem.Instance.heroChoosingUI.AutoChooseHeroForStorage(mSoldierList[i].TempSoldierStorage, otherHeroStorageList);
        }

        // Clicks every row's token once, in random order, working from a copy of the list. A click
        // toggles, so a row that held a position loses it and a row without one takes the lowest
        // free number. The random order therefore decides which row gets which number.
        List<FamilyArenaArmyGroupItem> armyItemList = new List<FamilyArenaArmyGroupItem>();
        armyItemList.AddRange(armyGroupItemList);
        while (armyItemList.Count > 0)
        {
            int index = GOLib.Tool.RandomTool.IntRange(0, armyItemList.Count - 1);
            armyItemList[index].TokenOnClick();
            armyItemList.RemoveAt(index);
        }
    }
	
	public void ConfirmConfigOnClick()
    {
        if (mHasConfiged)
        {
            return;
        }

        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // True only when every troop has a position above 0, and only then is the lineup sent.
        bool allPlaced = true;
        for (int i = 0; i < mSoldierList.Count; i++)
        {
            allPlaced &= armyGroupItemList[i].Pos > 0;
        }

        if (allPlaced)
        {
            NetworkManager.SetFamilyArenaArmyConfig(mSoldierList, SetFamilyArenaArmyConfigCallback);
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("family_arena_army_not_all_selected"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
        }
	}

    private void SetFamilyArenaArmyConfigCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("SetFamilyArenaArmyConfigCallback --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            // The reward is rebuilt as an object whose type, id and num are each a one-element
            // array, then passed to ItemHelper.ReceiveItems.
            var rewardRId = (ResourceId)Convert.ToInt32(data["rid"]);
            var rewardNum = Convert.ToInt32(data["num"]);
            var rewardTypeId = Convert.ToInt32(data["type"]);
            {
                JsonObject rewardObj = new JsonObject();
                JsonArray typeArray = new JsonArray();
                typeArray.Add(rewardTypeId);
                rewardObj["type"] = typeArray;
                JsonArray idArray = new JsonArray();
                idArray.Add(rewardRId);
                rewardObj["id"] = idArray;
                JsonArray numArray = new JsonArray();
                numArray.Add(rewardNum);
                rewardObj["num"] = numArray;

                // The reward dialog is opened by the success dialog's second callback rather than
                // directly here.
                UISystem.ShowDialog(LocalizationTool.GetText("set_family_arena_army_config_success")
                    , null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null
                    , () =>
                    {
                        UISystem.ShowRewardDialog(LocalizationTool.GetText("receive")
                        , LocalizationTool.GetText("confirm")
                        , ItemHelper.ReceiveItems(rewardObj, true, false), false, string.Empty, null, null);
                    }, string.Empty, string.Empty, true);
            }

            // Locks the dialog: CanConfig and both buttons now report false, and the arena content
            // is told that configuring is no longer allowed.
            mHasConfiged = true;
            UISystem.Instance.familyUI.familyArenaContent.SetCanArmyConfig(false);
            UpdateConfirmconfigButton();
            UpdateAutoConfigHeroButton();
            SetPageVisible(false);
        }
    }

	
	public void GetFamilyArenaArmyConfig()
    {
        if (mSoldierList == null)
        {
            // The method group resolves to the private JsonObject overload below, which handles
            // the reply.
            NetworkManager.GetFamilyArenaArmyConfig(Player.UID, GetFamilyArenaArmyConfig);
        }
        else
        {
            RefreshItems();
        }
	}


    /// <summary>
    /// Marks and returns the lowest free position, or returns 0 when all five are taken. Example:
    /// with positions 1 and 2 taken it returns 3.
    /// </summary>
    public int RequestPos()
    {
        for (int i = 0; i < mPosArray.Length; i++)
        {
            if (!mPosArray[i])
            {
                mPosArray[i] = true;
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Frees the slot only when pos is between 1 and 5. The caller's pos is always set to 0 through
    /// ref, even when the number was out of range.
    /// </summary>
    public void CancelPos(ref int pos)
    {
        var index = pos - 1;
        if (index < mPosArray.Length && index >= 0)
        {
            mPosArray[index] = false;
        }
        pos = 0;
    }
	
	
	private void GetFamilyArenaArmyConfig(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("GetFamilyArenaArmyConfig --------------- with code:{0} data:{1}", code, data));

        if (code == NetworkManager.CODE_OK)
        {
            mSoldierList = GameSystem.ConstructSolderList(data["troop"] as JsonArray, 3);

            // Each soldier's heroes are replaced with the matching entries from GameSystem.Heros,
            // and ids not found there are dropped from the storage.
            for (int i = 0; i < mSoldierList.Count; i++)
            {
                IList<Hero> heroStorageList = mSoldierList[i].TempSoldierStorage.Heros;
                List<Hero> heroList = new List<Hero>();

                for (int j = 0; j < heroStorageList.Count; j++)
                {
                    Hero hero = null;
                    if (GameSystem.Heros.TryGetValue(heroStorageList[j].Id, out hero))
                    {
                        heroList.Add(hero);
                    }
                }

                mSoldierList[i].TempSoldierStorage.SetHerosToList(heroList);
            }

            // sign marks a config already sent. It decides whether the arena content allows
            // configuring and, through CanConfig, whether rows and buttons are editable.
            mHasConfiged = Convert.ToBoolean(data["sign"]);
            UISystem.Instance.familyUI.familyArenaContent.SetCanArmyConfig(!mHasConfiged);
            RefreshItems();
        }
    }
    
    private bool CanConfig()
    {
        return !mHasConfiged
            && UISystem.Instance.familyUI.familyArenaContent.FamilyArenaState == FamilyArenaState.joining;
    }

    public void RefreshItems()
    {
        // Shows the page first. Requires mSoldierList to be loaded and armyGroupItemList to have
        // at least as many rows as there are soldiers.
        SetPageVisible(true);
        bool canConfig = CanConfig();
        int index = 0;
        for (; index < mSoldierList.Count; index++)
        {
            armyGroupItemList[index].gameObject.SetActive(true);
            armyGroupItemList[index].Reset(mSoldierList[index], canConfig);
        }

        // Rows beyond the soldier count are hidden, and the grid is repositioned after these
        // active states change.
        for (; index < armyGroupItemList.Count; index++)
        {
            armyGroupItemList[index].gameObject.SetActive(false);
        }

        grid.Reposition();
        UpdateConfirmconfigButton();
        UpdateAutoConfigHeroButton();
    }

    private void UpdateConfirmconfigButton()
    {
        // Press mirrors CanConfig, so both buttons follow the configured flag and the arena state.
        confirmConfigButton.Press = CanConfig();
    }

    private void UpdateAutoConfigHeroButton()
    {
        autoConfigHeroButton.Press = CanConfig();
    }
}
