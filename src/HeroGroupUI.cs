/*
 * Manages saved hero assignment presets ("hero groups"), each slot mapping a soldier or building
 * storage id to a list of hero ids. Init creates one button and one dictionary per slot,
 * subscribes to unlock events and asks the server for saved slots. Each entry method sets the save
 * type, shows only its range of slot buttons and switches to the first slot of that range;
 * switching draws the slot as pooled rows. Saving sends a slot as JSON by index and merges it
 * locally only on an OK reply, while applying resolves the ids and hands them to HeroDispatch.
 * mCurrentIndex and mCurrentSaveType are set by the entry and switch methods and read by every
 * save and apply path, so Init must run before any entry method.
 */
using UnityEngine;
using System.Collections.Generic;
using GOLib;
using SimpleJson;

public class HeroGroupUI : BaseUI {

    public UITable table;
    public UIGrid buttonGrid;
    public UIScrollView scrollView;
    public Transform recycle;

    public InputHeroGroupsNameUI inputHeroGroupsNameUI;
    public UISprite checkSprite;

    /// <summary>
    /// One preset slot, keyed by storage id. InitHeroGroupDatas sets saveType to ForInvade for the
    /// first MAX_HERO_GROUP_COUNT slots and ForBuilding for the rest.
    /// </summary>
    public class HeroGroupCollection {
        public HeroGroupSaveType saveType;
        public Dictionary<int, HeroGroup> dict = new Dictionary<int, HeroGroup>();
    }

    /// <summary>
    /// Sorted snapshot of the current slot's groups, rebuilt on each switch; row i in mUsedItemList
    /// shows entry i.
    /// </summary>
    private List<HeroGroup> mCurrentHeroGroupList = new List<HeroGroup>();
    /// <summary>
    /// Indexed by slot: invade slots 0 to MAX_HERO_GROUP_COUNT - 1, then building slots.
    /// mButtonItemList uses the same indices.
    /// </summary>
    private List<HeroGroupCollection> mAllHeroGroupDatas = new List<HeroGroupCollection>();
    /// <summary>
    /// Row pool: used rows are children of table, and recycled rows sit under the recycle transform
    /// until reused.
    /// </summary>
    private List<HeroGroupItem> mUsedItemList = new List<HeroGroupItem>();
    private List<HeroGroupItem> mRecycledItemList = new List<HeroGroupItem>();
    private List<HeroGroupButtonItem> mButtonItemList = new List<HeroGroupButtonItem>();

    private GameObject mHeroGroupPrefab;
    private GameObject mHeroGroupButtonPrefab;

    private HeroGroupSaveType mCurrentSaveType;
    private int mCurrentIndex;
    /// <summary>
    /// Loaded from PlayerProfile in Init and saved again on every toggle.
    /// </summary>
    private bool mHideEmptyHeroGroup = false;

    /// <summary>
    /// Registers this instance with UISystem and hides the page, the name input page and the
    /// recycle holder. Hiding the holder keeps pooled rows out of sight.
    /// </summary>
    void Start() {
        UISystem.Instance.heroGroupUI = this;
        pageGameObject.SetActive(false);
        recycle.gameObject.SetActive(false);
        inputHeroGroupsNameUI.pageGameObject.SetActive(false);
    }

    public void Init() {
        // Both prefabs must be loaded before InitButtonItems instantiates buttons; the row prefab
        // is used later by AddHeroGroupItem.
        mHeroGroupPrefab = Resources.Load("Prefab/HeroGroupItem") as GameObject;
        mHeroGroupButtonPrefab = Resources.Load("Prefab/HeroGroupButtonItem") as GameObject;

        mHideEmptyHeroGroup = PlayerProfile.LoadHideEmptyHeroGroupState();

        // Buttons and slot data must exist before LoadHeroGroupData, because its callback
        // bounds-checks lineid against mAllHeroGroupDatas and writes names into
        // mButtonItemList[lineid].
        InitButtonItems();
        InitHeroGroupDatas();

        // Subscribes only for soldiers not yet shown and buildings still locked, so a later unlock
        // adds an empty group for that storage to every matching slot.
        foreach (var item in GameSystem.Soldiers) {
            if (!item.Value.EnableShow) {
                item.Value.Event_Unlock += OnSoldierUnlock;
            }
        }

        foreach (var item in GameSystem.Buildings) {
            if (!item.Value.Unlocked) {
                item.Value.Event_Unlock += OnBuildingUnlock;
            }
        }

        // Asynchronous; slot contents arrive later in LoadHeroGroupDataCallback.
        LoadHeroGroupData();
        UpdateCheckSprite();
        
        if (Constant.ENABLE_FACEBOOK)
        {
			UISystem.AddFacebookShareButton(pageGameObject, new Vector3(-208, 400,0), ButtonFacebookShareOnClick);
		}
    }

	public override void SetPageVisible (bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible (visible, popStackCount, changeVisibleCount);
	}

	/// <summary>
	/// Invade and attack city share slots 0 to MAX_HERO_GROUP_COUNT - 1, so only those buttons are
	/// shown and slot 0 is selected. The grid is repositioned after the active states change.
	/// </summary>
	public void EnterMeFormInvadePage() {
        mCurrentSaveType = HeroGroupSaveType.ForInvade;

        for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; ++i) {
            mButtonItemList[i].gameObject.SetActive(true);
        }
        for (int i = Constant.MAX_HERO_GROUP_COUNT; i < Constant.MAX_HERO_GROUP_COUNT + Constant.MAX_BUILDING_HERO_GROUP_COUNT; ++i) {
            mButtonItemList[i].gameObject.SetActive(false);
        }

        SetPageVisible(true);
        SwitchToHeroGroup(0, true);

        buttonGrid.Reposition();
    }

	/// <summary>
	/// Uses the same slots and dictionaries as invade. Only mCurrentSaveType differs, which changes
	/// which storages are captured or applied and the gtype sent on save.
	/// </summary>
	public void EnterMeFromAttackCityPage() {
		mCurrentSaveType = HeroGroupSaveType.ForAttackCity;
 
		for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; ++i) {
			mButtonItemList[i].gameObject.SetActive (true);
		}
		for (int i = Constant.MAX_HERO_GROUP_COUNT; i < Constant.MAX_HERO_GROUP_COUNT + Constant.MAX_BUILDING_HERO_GROUP_COUNT; ++i) {
			mButtonItemList[i].gameObject.SetActive (false);
		}
 
		SetPageVisible (true);
		SwitchToHeroGroup (0, true);
 
		buttonGrid.Reposition ();
	}

    /// <summary>
    /// Shows only the building buttons and selects index MAX_HERO_GROUP_COUNT, the first building
    /// slot.
    /// </summary>
    public void EnterMeFromBuildingPage() {
        mCurrentSaveType = HeroGroupSaveType.ForBuilding;

        for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; ++i) {
            mButtonItemList[i].gameObject.SetActive(false);
        }
        for (int i = Constant.MAX_HERO_GROUP_COUNT; i < Constant.MAX_HERO_GROUP_COUNT + Constant.MAX_BUILDING_HERO_GROUP_COUNT; ++i) {
            mButtonItemList[i].gameObject.SetActive(true);
        }

        SetPageVisible(true);
        SwitchToHeroGroup(Constant.MAX_HERO_GROUP_COUNT, true);

        buttonGrid.Reposition();
    }

    /// <summary>
    /// Flips the flag, saves it, updates the check mark and reapplies visibility to the rows
    /// already shown.
    /// </summary>
    public void ButtonHideEmptyHeroGroupOnClick() {
        mHideEmptyHeroGroup = !mHideEmptyHeroGroup;
        PlayerProfile.SaveHideEmptyHeroGroupState(mHideEmptyHeroGroup);
        UpdateCheckSprite();
        HideEmptyHeroGroup(mHideEmptyHeroGroup);
    }

    private void HideEmptyHeroGroup(bool hide) {
        for (int i = 0; i < mUsedItemList.Count; ++i) {
            // A row stays active if its group has any hero or hiding is off; with hide on, a group
            // with 0 heroes becomes inactive.
            mUsedItemList[i].gameObject.SetActive((mUsedItemList[i].HeroGroup.heroIdList.Count > 0) || !hide);
        }
        table.Reposition();
    }

    private void UpdateCheckSprite() {
        checkSprite.gameObject.SetActive(mHideEmptyHeroGroup);
    }

    public void ButtonModifyHeroGroupsNameOnClick() {
        inputHeroGroupsNameUI.SetPageVisible(true);
    }

    /// <summary>
    /// Captures the live hero assignment of each matching storage and saves it to the current slot
    /// under its current name. Invade reads unlocked soldiers' InvadeSoldierStorage, attack city
    /// reads shown soldiers' AttackCityPreparedSoldierStorage, and buildings reads unlocked
    /// buildings. The int-converted key becomes storageId, the same key the slot dictionaries use.
    /// </summary>
    public void ButtonSaveHeroConfigToCurrentHeroGroups() {
        List<HeroGroup> currentHeroGroupList = new List<HeroGroup>();

        if ( mCurrentSaveType == HeroGroupSaveType.ForInvade ) {
            foreach (var item in GameSystem.Soldiers) {
                if (item.Value.Unlocked) {
                    HeroGroup heroGroup = new HeroGroup();
                    heroGroup.storageId = System.Convert.ToInt32(item.Key);
                    var soldierStorage = item.Value.InvadeSoldierStorage;
                    for (int i = 0; i < soldierStorage.Heros.Count; ++i) {
                        heroGroup.heroIdList.Add(soldierStorage.Heros[i].Id);
                    }
                    currentHeroGroupList.Add(heroGroup);
                }
            }
        } else if( mCurrentSaveType == HeroGroupSaveType.ForAttackCity ) {
			foreach (var item in GameSystem.Soldiers) {
				if (item.Value.EnableShow) {
					HeroGroup heroGroup = new HeroGroup();
					heroGroup.storageId = System.Convert.ToInt32(item.Key);
					var attackCitySoldierStorage = item.Value.AttackCityPreparedSoldierStorage;
					for (int i = 0; i < attackCitySoldierStorage.Heros.Count; ++i) {
						heroGroup.heroIdList.Add(attackCitySoldierStorage.Heros[i].Id);
					}
					currentHeroGroupList.Add(heroGroup);
				}
			}
		}
        else if (mCurrentSaveType == HeroGroupSaveType.ForBuilding) {
			foreach (var item in GameSystem.Buildings) {
				if (item.Value.Unlocked) {
					HeroGroup heroGroup = new HeroGroup();
					heroGroup.storageId = System.Convert.ToInt32(item.Key);
					var heros = item.Value.Heros;
					for (int i = 0; i < heros.Count; ++i) {
						heroGroup.heroIdList.Add(heros[i].Id);
					}
					currentHeroGroupList.Add(heroGroup);
				}
			}
		}

        // resetPosition is left at its default of true, so the scroll view resets once the server
        // replies.
        SaveHeroGroupData(mCurrentIndex, mButtonItemList[mCurrentIndex].HeroGroupName, currentHeroGroupList);
    }

    /// <summary>
    /// Renames by resending the slot's existing groups under the new name, and ignores a null or
    /// empty name. Because the very same HeroGroup objects are sent back, the merge in the save
    /// callback finds reference-equal entries and leaves their lists alone.
    /// </summary>
    public void SaveCurrentHeroGroupsName(string newName) {
        if (!string.IsNullOrEmpty(newName)) {
            List<HeroGroup> currentHeroGroupList = new List<HeroGroup>();

            currentHeroGroupList.AddRange(mAllHeroGroupDatas[mCurrentIndex].dict.Values);

            SaveHeroGroupData(mCurrentIndex, newName, currentHeroGroupList);
        }
    }

    /// <summary>
    /// Saves a change to one storage's heroes: every other storage of the same kind keeps the ids
    /// already saved in the current slot. resetPosition false keeps the scroll view where it is
    /// after the reply.
    /// </summary>
    public void SaveCurrentSingleHeroGroup(IHeroStorage pHeroGroupStorage, List<Hero> pHeroList){
        // With either argument null, nothing is sent.
        if( pHeroGroupStorage == null || pHeroList == null ) {
            return;
        }

        List<HeroGroup> currentHeroGroupList = new List<HeroGroup>();

		// The storage's own SaveType, not mCurrentSaveType, picks between the soldier branch and
		// the building branch.
		HeroGroupSaveType saveType = (pHeroGroupStorage as HeroGroupStorage).SaveType;
		if (saveType == HeroGroupSaveType.ForInvade || saveType == HeroGroupSaveType.ForAttackCity) {
			foreach (var itemSoldier in GameSystem.Soldiers) {
				if (itemSoldier.Value.Unlocked) {
					HeroGroup heroGroup = new HeroGroup ();
					heroGroup.storageId = System.Convert.ToInt32 (itemSoldier.Key);
					// Only the storage whose Id matches the changed one takes pHeroList; the
					// others copy their ids from the slot dictionary by key.
					if (pHeroGroupStorage.Id != System.Convert.ToInt32 (itemSoldier.Key)) {
						heroGroup.heroIdList.AddRange (mAllHeroGroupDatas [mCurrentIndex].dict [System.Convert.ToInt32 (itemSoldier.Key)].heroIdList);
					} else {
						for (int i = 0; i < pHeroList.Count; ++i) {
							heroGroup.heroIdList.Add (pHeroList [i].Id);
						}
					}
					currentHeroGroupList.Add (heroGroup);
				}
			}
		} else {
			foreach (var itemBuilding in GameSystem.Buildings) {
				if (itemBuilding.Value.Unlocked) {
					HeroGroup heroGroup = new HeroGroup ();
					heroGroup.storageId = System.Convert.ToInt32 (itemBuilding.Key);
					if (pHeroGroupStorage.Id != System.Convert.ToInt32 (itemBuilding.Key)) {
						heroGroup.heroIdList.AddRange (mAllHeroGroupDatas [mCurrentIndex].dict [System.Convert.ToInt32 (itemBuilding.Key)].heroIdList);
					} else {
						for (int i = 0; i < pHeroList.Count; ++i) {
							heroGroup.heroIdList.Add (pHeroList [i].Id);
						}
					}
					currentHeroGroupList.Add (heroGroup);
				}
			}
		}

        SaveHeroGroupData(mCurrentIndex, mButtonItemList[mCurrentIndex].HeroGroupName, currentHeroGroupList, false);
    }

    /// <summary>
    /// Builds a storage-to-heroes map from every group in the current slot and dispatches it all in
    /// one call; the result comes back to OnDispatchGroupFinished.
    /// </summary>
    public void ButtonApplyCurrentHeroGroups() {
        Dictionary<IHeroStorage, List<Hero>> heroGroups = new Dictionary<IHeroStorage, List<Hero>>();

        foreach(var itemHeroGroup in mAllHeroGroupDatas[mCurrentIndex].dict){
            List<Hero> itemHeroList = new List<Hero>();
            for (int i = 0; i < itemHeroGroup.Value.heroIdList.Count; ++i) {
                // Each saved hero id is resolved through GameSystem.Heros.
                itemHeroList.Add(GameSystem.Heros[itemHeroGroup.Value.heroIdList[i]]);
            }

            IHeroStorage itemHeroStorage = null;

            if ( mCurrentSaveType == HeroGroupSaveType.ForInvade ) {
                // The int key is cast back to SoldierId or BuildingId, reversing the
                // Convert.ToInt32 used when keys were built. The current save type picks which
                // storage object receives the heroes.
                itemHeroStorage = GameSystem.Soldiers[(SoldierId)itemHeroGroup.Key].InvadeSoldierStorage;
            } else if ( mCurrentSaveType == HeroGroupSaveType.ForAttackCity ) {
                itemHeroStorage = GameSystem.Soldiers[(SoldierId)itemHeroGroup.Key].AttackCityPreparedSoldierStorage;
            } else if ( mCurrentSaveType == HeroGroupSaveType.ForBuilding ) {
                itemHeroStorage = GameSystem.Buildings[(BuildingId)itemHeroGroup.Key];
            }

            heroGroups.Add(itemHeroStorage, itemHeroList);
        }

		HeroDispatch.DispatchGroup(heroGroups, OnDispatchGroupFinished);
    }

    public void ButtonCloseOnClick() {
		SetPageVisible (false);
    }

    /// <summary>
    /// Merges both failure lists into one, treating null as empty. Any failure shows a dialog
    /// listing those hero names with a Yes button; otherwise a buttonless success dialog is shown.
    /// The page closes in both cases.
    /// </summary>
    private void OnDispatchGroupFinished(List<Hero> setFreeFailedHeroList, List<Hero> dispatchFailedHeroList) {
        List<Hero> finalFailHeroList = new List<Hero>();
        if (setFreeFailedHeroList != null) {
            finalFailHeroList.AddRange(setFreeFailedHeroList);
        }
        if (dispatchFailedHeroList != null) {
            finalFailHeroList.AddRange(dispatchFailedHeroList);
        }

        if (finalFailHeroList.Count > 0) {
            string heroNames = HeroDispatch.GetHeroNames(finalFailHeroList);
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("dispatch_success_but_hero_failed_"), heroNames), null, ConfirmStyle.Yes, XiaoChanStyle.naughty);
            SetPageVisible(false);
        } else {
            UISystem.ShowDialog(LocalizationTool.GetText("dispatch_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
            SetPageVisible(false);
        }
    }

    /****************** DATA ***************/

    private void LoadHeroGroupData() {
        NetworkManager.GetHeroGroupData(LoadHeroGroupDataCallback);
    }

    /// <summary>
    /// Acts only on CODE_OK. Each list entry's lineid picks a slot, and entries out of range are
    /// skipped.
    /// </summary>
    private void LoadHeroGroupDataCallback(JsonObject data) {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.LogWarning(string.Format("LoadHeroGroupDataCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code) {
            JsonArray list = data["list"] as JsonArray;

            for (int i = 0; i < list.Count; ++i) {
                JsonObject item = list[i] as JsonObject;
                int lineid = System.Convert.ToInt32(item["lineid"]);
                if (lineid < 0 || lineid >= mAllHeroGroupDatas.Count) {
                    continue;
                }

                Dictionary<int, HeroGroup> itemDict = mAllHeroGroupDatas[lineid].dict;
                JsonObject heroGroupObj = item["data"] as JsonObject;

				// A missing gtype is read as ForInvade, so the groups created below get the
				// soldier storage type.
				HeroGroupSaveType eHerogroupType = HeroGroupSaveType.ForInvade;
				if (heroGroupObj.ContainsKey ("gtype")) {
					eHerogroupType = (HeroGroupSaveType)System.Convert.ToInt32 (heroGroupObj ["gtype"]);
				}

                // A missing or empty gname falls back to a localized default numbered from 1
                // within each range. With MAX_HERO_GROUP_COUNT at 5, lineid 6 gets building
                // default number 2 (6 + 1 - 5).
                string heroGroupName = null;
                if (heroGroupObj.ContainsKey("gname")) {
                    heroGroupName = System.Convert.ToString(heroGroupObj["gname"]);
                    if (string.IsNullOrEmpty(heroGroupName)) {
                        heroGroupName = lineid < Constant.MAX_HERO_GROUP_COUNT
                            ? string.Format(LocalizationTool.GetText("default_hero_group_name_"), lineid + 1)
                            : string.Format(LocalizationTool.GetText("default_building_hero_group_name_"), lineid + 1 - Constant.MAX_HERO_GROUP_COUNT);
                    }
                } else {
                    if (lineid < Constant.MAX_HERO_GROUP_COUNT) {
                        heroGroupName = string.Format(LocalizationTool.GetText("default_hero_group_name_"), lineid + 1);
                    } else {
                        heroGroupName = string.Format(LocalizationTool.GetText("default_building_hero_group_name_"), lineid + 1 - Constant.MAX_HERO_GROUP_COUNT);
                    }
                }
                mButtonItemList[lineid].HeroGroupName = heroGroupName;

                JsonArray heroGroupArr = heroGroupObj["group"] as JsonArray;
                for (int j = 0; j < heroGroupArr.Count; ++j) {
                    JsonObject itemGroup = heroGroupArr[j] as JsonObject;
                    int sid = System.Convert.ToInt32(itemGroup["sid"]);
                    // A sid not yet in the slot is added, with its storage type taken from gtype.
                    // Existing entries keep their type.
                    if (!itemDict.ContainsKey(sid)) {
                        HeroGroup heroGroup = new HeroGroup();
                        heroGroup.storageId = sid;
						heroGroup.heroStorageType =  (eHerogroupType == HeroGroupSaveType.ForInvade || eHerogroupType == HeroGroupSaveType.ForAttackCity) ? HeroStorageType.invadeSoldier : HeroStorageType.building;
                        itemDict.Add(sid, heroGroup);
                    }
                    JsonArray hidsArr = itemGroup["hids"] as JsonArray;
                    // Cleared first so the server's list replaces the local ids rather than
                    // appending. Storages absent from the reply keep whatever they had.
                    itemDict[sid].heroIdList.Clear();
                    for (int k = 0; k < hidsArr.Count; ++k) {
                        itemDict[sid].heroIdList.Add((HeroId)System.Convert.ToInt32(hidsArr[k]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored. The payload mirrors what LoadHeroGroupDataCallback reads:
    /// a "group" array of {sid, hids}, plus "gname" and "gtype".
    /// </summary>
    private void SaveHeroGroupData(int index, string groupName, List<HeroGroup> newHeroGroupList, bool resetPosition = true) {
        if (index < 0 || index >= mAllHeroGroupDatas.Count) {
            return;
        }

        JsonObject data = new JsonObject();
        List<HeroGroup> heroGroupList = newHeroGroupList;
        JsonArray groupArr = new JsonArray();
        for (int i = 0; i < heroGroupList.Count; ++i) {
            JsonObject itemGroup = new JsonObject();
            itemGroup["sid"] = heroGroupList[i].storageId;

            JsonArray arr = new JsonArray();
            for (int j = 0; j < heroGroupList[i].heroIdList.Count; ++j) {
                arr.Add(heroGroupList[i].heroIdList[j]);
            }
            itemGroup["hids"] = arr;

            groupArr.Add(itemGroup);
        }
        data["group"] = groupArr;
        data["gname"] = groupName;
		// gtype comes from mCurrentSaveType, not from the slot's saveType field.
		data["gtype"] = System.Convert.ToInt32(mCurrentSaveType);

        // Local data, the button name and the view change only on an OK reply; any other code
        // leaves everything as it was and shows nothing.
        NetworkManager.SetHeroGroupData(index, data, (jsonData) => { 
            int code = System.Convert.ToInt32(jsonData["code"]);
            Debug.Log(string.Format("SaveHeroGroupDataCallback --------------- with code:{0} data:{1}", code, jsonData));
            if (NetworkManager.CODE_OK == code) {
                // Merge by storage id: new ids add the passed object itself; existing entries that
                // are a different object get their ids copied in place, so references held in
                // mCurrentHeroGroupList and rows see the change. Storages missing from the list
                // are untouched.
                var itemDict = mAllHeroGroupDatas[index].dict;
                for (int i = 0; i < newHeroGroupList.Count; ++i) {
                    if (!itemDict.ContainsKey(newHeroGroupList[i].storageId)) {
                        itemDict.Add(newHeroGroupList[i].storageId, newHeroGroupList[i]);
                    } else {
                        if (itemDict[newHeroGroupList[i].storageId] != newHeroGroupList[i]) {
                            itemDict[newHeroGroupList[i].storageId].heroIdList.Clear();
                            itemDict[newHeroGroupList[i].storageId].heroIdList.AddRange(newHeroGroupList[i].heroIdList);
                        }
                    }
                }

                mButtonItemList[index].HeroGroupName = groupName;
                // Redraws the saved slot and marks its button as pressed.
                SwitchToHeroGroup(index, resetPosition);

                UISystem.ShowDialog(LocalizationTool.GetText("save_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
            }
        });
    }

    /// <summary>
    /// Creates MAX_HERO_GROUP_COUNT soldier buttons, then MAX_BUILDING_HERO_GROUP_COUNT building
    /// buttons. Each button's list position, Index and GameObject name equal its slot index in
    /// mAllHeroGroupDatas. All start unpressed.
    /// </summary>
    private void InitButtonItems() {
        for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; ++i) {
            GameObject go = NGUITools.AddChild(buttonGrid.gameObject, mHeroGroupButtonPrefab);
            HeroGroupButtonItem buttonItem = go.GetComponent<HeroGroupButtonItem>();
            go.name = i.ToString();
            mButtonItemList.Add(buttonItem);

            buttonItem.button.Press = false;
            buttonItem.Index = i;
        }

        for (int i = Constant.MAX_HERO_GROUP_COUNT; i < Constant.MAX_HERO_GROUP_COUNT + Constant.MAX_BUILDING_HERO_GROUP_COUNT; ++i) {
            GameObject go = NGUITools.AddChild(buttonGrid.gameObject, mHeroGroupButtonPrefab);
            HeroGroupButtonItem buttonItem = go.GetComponent<HeroGroupButtonItem>();
            go.name = i.ToString();
            mButtonItemList.Add(buttonItem);

            buttonItem.button.Press = false;
            buttonItem.Index = i;
        }

        // Asks the grid to lay out the new buttons on its next update.
        buttonGrid.repositionNow = true;
    }

    /// <summary>
    /// Builds one collection per slot: an empty group for each shown soldier in invade slots, and
    /// for each unlocked building in building slots. The dictionary key comes from item.Key, while
    /// storageId comes from item.Value.Id.
    /// </summary>
    private void InitHeroGroupDatas() {

        for (int i = 0; i < Constant.MAX_HERO_GROUP_COUNT; ++i) {
            Dictionary<int, HeroGroup> dict = new Dictionary<int, HeroGroup>();
            foreach (var item in GameSystem.Soldiers) {
                if (item.Value.EnableShow) {
                    HeroGroup heroGroup = new HeroGroup();
                    heroGroup.storageId = System.Convert.ToInt32(item.Value.Id);
                    heroGroup.heroStorageType = HeroStorageType.invadeSoldier;
                    dict.Add(System.Convert.ToInt32(item.Key), heroGroup);
                }
            }
            var data = new HeroGroupCollection();
            data.dict = dict;
            data.saveType = HeroGroupSaveType.ForInvade;
            mAllHeroGroupDatas.Add(data);
        }

        for (int i = Constant.MAX_HERO_GROUP_COUNT; i < Constant.MAX_HERO_GROUP_COUNT + Constant.MAX_BUILDING_HERO_GROUP_COUNT; ++i) {
            Dictionary<int, HeroGroup> dict = new Dictionary<int, HeroGroup>();
            foreach (var item in GameSystem.Buildings) {
                if (item.Value.Unlocked) {
                    HeroGroup heroGroup = new HeroGroup();
                    heroGroup.storageId = System.Convert.ToInt32(item.Value.Id);
                    heroGroup.heroStorageType = HeroStorageType.building;
                    dict.Add(System.Convert.ToInt32(item.Key), heroGroup);
                }
            }
            var data = new HeroGroupCollection();
            data.dict = dict;
            data.saveType = HeroGroupSaveType.ForBuilding;
            mAllHeroGroupDatas.Add(data);
        }
    }

    /// <summary>
    /// Ignores an index outside the slot range. Otherwise it records the index, rebuilds the sorted
    /// list and redraws it.
    /// </summary>
    public void SwitchToHeroGroup(int index, bool resetPosition = true) {
        Debug.Log("index: " + index + " count: " + mAllHeroGroupDatas.Count);

        if (index >= 0 && index < mAllHeroGroupDatas.Count) {
            mCurrentIndex = index;
            mCurrentHeroGroupList.Clear();
            mCurrentHeroGroupList.AddRange(mAllHeroGroupDatas[index].dict.Values);
            mCurrentHeroGroupList.Sort(SortByIdInc);

            // If the target button is not already pressed, all buttons are released and then the
            // target is pressed, so exactly one stays pressed.
            if (!mButtonItemList[index].button.Press) {
                for (int i = 0; i < mButtonItemList.Count; ++i) {
                    mButtonItemList[i].button.Press = false;
                }
                mButtonItemList[index].button.Press = true;
            }

            RefreshList(mCurrentHeroGroupList, resetPosition);
        }
    }

    /// <summary>
    /// Resizes the pool to the group count, then fills rows by position. With 3 rows in use and 5
    /// groups, delta is 2 and two rows are added; with 5 rows and 2 groups, three are recycled.
    /// </summary>
    private void RefreshList(List<HeroGroup> whichHeroGroupList, bool resetPosition = true) {
        int delta = whichHeroGroupList.Count - mUsedItemList.Count;
        Debug.Log("delta: " + delta);
        if (delta > 0) {
            for (int i = 0; i < delta; ++i) {
                AddHeroGroupItem();
            }
        } else {
            for (int i = 0; i < -delta; ++i) {
                RecycleHeroGroupItem();
            }
        }

        for (int i = 0; i < whichHeroGroupList.Count; ++i) {
            mUsedItemList[i].Reset(whichHeroGroupList[i]);
            // Names descend with position: i = 0 gives "1000" and i = 1 gives "0999". The zero
            // padding keeps every name four digits long.
            mUsedItemList[i].gameObject.name = string.Format("{0:0000}", 1000 - i);
        }

        // Visibility is reapplied because a reused row may still be inactive from an earlier hide.
        HideEmptyHeroGroup(mHideEmptyHeroGroup);

        table.Reposition();

        if (resetPosition) {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Reuses the most recently recycled row by moving it back under table, and instantiates a new
    /// row only when the pool is empty.
    /// </summary>
    private void AddHeroGroupItem() {
        HeroGroupItem comp = null;

        if (mRecycledItemList.Count > 0) {
            comp = mRecycledItemList[mRecycledItemList.Count - 1];
            comp.transform.parent = table.transform;
            mUsedItemList.Add(comp);
            mRecycledItemList.RemoveAt(mRecycledItemList.Count - 1);
        } else {
            GameObject go = NGUITools.AddChild(table.gameObject, mHeroGroupPrefab);
            comp = go.GetComponent<HeroGroupItem>();
            mUsedItemList.Add(comp);
        }
    }

    /// <summary>
    /// Moves the last used row under the inactive recycle holder, which hides it without destroying
    /// it. Does nothing when no rows are in use.
    /// </summary>
    private void RecycleHeroGroupItem() {
        if (mUsedItemList.Count > 0) {
            HeroGroupItem comp = mUsedItemList[mUsedItemList.Count - 1];
            comp.transform.parent = recycle;
            mUsedItemList.RemoveAt(mUsedItemList.Count - 1);
            mRecycledItemList.Add(comp);
        }
    }

    /// <summary>
    /// Ignores null and non-Soldier arguments. For a soldier now shown, adds an empty group to
    /// every invade or attack-city slot that lacks it, so later saves and applies include that
    /// soldier.
    /// </summary>
    private void OnSoldierUnlock(Population population) {
        if (null == population) {
            return;
        }

        var soldier = population as Soldier;
        if (soldier != null) {
            if (soldier.EnableShow) {
                for (int i = 0; i < mAllHeroGroupDatas.Count; ++i) {
                    if ( mAllHeroGroupDatas[i].saveType == HeroGroupSaveType.ForInvade || mAllHeroGroupDatas[i].saveType == HeroGroupSaveType.ForAttackCity ) {
                        if (!mAllHeroGroupDatas[i].dict.ContainsKey(System.Convert.ToInt32(soldier.Id))) {
                            var group = new HeroGroup();
                            group.storageId = System.Convert.ToInt32(soldier.Id);
                            group.heroStorageType = HeroStorageType.invadeSoldier;
                            mAllHeroGroupDatas[i].dict.Add(System.Convert.ToInt32(soldier.Id), group);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the soldier handler but for building slots, and runs only when the building reports
    /// Unlocked.
    /// </summary>
    private void OnBuildingUnlock(Building building) {
        if (building.Unlocked) {
            for (int i = 0; i < mAllHeroGroupDatas.Count; ++i) {
                if (mAllHeroGroupDatas[i].saveType == HeroGroupSaveType.ForBuilding && !mAllHeroGroupDatas[i].dict.ContainsKey(System.Convert.ToInt32(building.Id))) {
                    var group = new HeroGroup();
                    group.storageId = System.Convert.ToInt32(building.Id);
                    group.heroStorageType = HeroStorageType.building;
                    mAllHeroGroupDatas[i].dict.Add(group.storageId, group);
                }
            }
        }
    }

    /// <summary>
    /// Ascending by storage id: 3 against 7 returns -4, so the storage with id 3 comes first.
    /// </summary>
    private int SortByIdInc(HeroGroup a, HeroGroup b) {
        return a.storageId - b.storageId;
    }
    
    /// <summary>
    /// Sets the sharing task data, takes the title and the team-share description from localized
    /// text, and passes them to the Android share call.
    /// </summary>
    public void ButtonFacebookShareOnClick()
    {
		Facebook.SharingTaskData = DataManager.GetFBTaskData(18);
		string title = TextManager.GetText ("fb_share_title");
		
		string description = TextManager.GetText (string.Format("fb_share_description_{0}",(int)(eShareTextType.TEAM)));		
		AndroidInterfaces.CallFacebookShare (title, description);        
    }
}
