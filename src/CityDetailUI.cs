/*
 * Shows the city details page, with one expandable section each for buildings, workers, soldiers,
 * heroes grouped by quality, and sub-cities. Each section holds a header row for its total and
 * child rows for the entries it lists. Init must run once after Start. It subscribes to game-state
 * events and builds the first rows, and those handlers then add or remove rows as the game
 * changes. Rows that are removed go into one shared pool that every Add method takes from first.
 * Changed sections are queued in two lists, and a three-frame coroutine chain drains those lists
 * when the page is shown. The sub-city list is fetched from the server, no more often than every
 * GET_SUBCITY_INTERVAL seconds of visible time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GOLib;
using GOLib.ExtendType;
using SimpleJson;
using SLGSanGuo.DataClass;

public class CityDetailUI : BaseUI
{
    /// <summary>
    /// Seconds of visible time after a successful sub-city fetch during which expanding the section
    /// does not fetch again.
    /// </summary>
    private const float GET_SUBCITY_INTERVAL = 30.0f;

    #region Field
    /// <summary>
    /// Set in Start to the last instance that started, so other code can reach the page statically.
    /// </summary>
    public static CityDetailUI instance;

    public UILabel cityNameLabel;
    public UILabel cityLevelLabel;
    public UILabel cityBelongInfoLabel;
    public UILabel cityLevelUpInfoLabel;
    public UILabel subCityRequireInfoLabel;

    public UITable cityDetailItemTable;
    public UIScrollView cityDetailScrollView;

    public CityDetailItem buildingNumberItem;
    public CityDetailItem populationNumberItem;
    public CityDetailItem civilianNumberItem;
    public CityDetailItem workerNumberItem;
    public CityDetailItem soldierNumberItem;
    public CityDetailItem heroNumberItem;
    public CityDetailItem sHeroNumberItem;
    public CityDetailItem aHeroNumberItem;
    public CityDetailItem bHeroNumberItem;
    public CityDetailItem cHeroNumberItem;
    public CityDetailItem subCityNumberItem;

    public CityLevelUpBuildingItem[] cityLevelUpBuildingItems;
    public GameObject buttonPreviewUpgrade;

    public Transform recycle;
    /// <summary>
    /// Holds detached rows parked under recycle, shared by every section. Each Add method dequeues
    /// from it before creating a new row from a prefab.
    /// </summary>
    private Queue<CityDetailItem> recycledItemQueue;

    private List<CityDetailItem> buildingDetailItemList;
    private List<CityDetailItem> workerDetailItemList;
    private List<CityDetailItem> soldierDetailItemList;
    /// <summary>
    /// Keyed by hero quality; each list holds the hero rows shown under that quality's group row.
    /// </summary>
    private Dictionary<int, List<CityDetailItem>> heroDetailItemListDict;
    /// <summary>
    /// Group row for each hero quality. Init creates one for every quality found among
    /// GameSystem.Heros, and AddHero, GainHero and LoseHero index it without checking.
    /// </summary>
    private Dictionary<int, CityDetailItem> heroQualityItemDict;
    /// <summary>
    /// Number of owned heroes per quality, shown as the NumberText of the matching group row.
    /// </summary>
    private Dictionary<int, int> heroQualityCountDict;
    private List<CityDetailItem> subCityDetailItemList;


    private GameObject cityDetailSubItemPrefab;
    private GameObject cityDetailSubSubItemPrefab;
    private bool subCityExpand;
    private bool visible;

    /// <summary>
    /// Negative means a sub-city fetch is allowed. After a successful fetch it holds the seconds
    /// left before another fetch.
    /// </summary>
    private float getSubCityTimer = -1.0f;

    /// <summary>
    /// Sections whose child rows changed while events fired. They are repositioned first, one frame
    /// after the page is shown, and the list is then cleared.
    /// </summary>
    private List<CityDetailItem> needRepositionItemPrior1 = new List<CityDetailItem>(7);
    /// <summary>
    /// Sections repositioned in the frame after the first list, such as the building, population
    /// and sub-city sections.
    /// </summary>
    private List<CityDetailItem> needRepositionItemPrior2 = new List<CityDetailItem>(7);

	#endregion Field

    /// <summary>
    /// Registers this page statically and with UISystem, then hides it until it is shown.
    /// </summary>
    private void Start()
    {
        instance = this;
        UISystem.Instance.cityDetailUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Must be called once before the page is used, because every list, dictionary and the row pool
    /// are created here. Calling it again would subscribe every handler a second time.
    /// </summary>
    public void Init()
    {
		City.Instance.Event_LevelChanged += CityLevelChanged;
		City.Instance.Event_SubCityCountChanged += RefreshSubCityRequireInfo;

        Player.Instance.Event_UpperChanged += PlayerUpperChanged;
		Player.Instance.Event_CityNoChanged += PlayerUpperChanged;

        // The civilian count only updates its header number; civilians never get a child row.
        GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged += CivilianCountChanged;
        GameSystem.Instance.Event_TotalBuildingChanged += TotalBuildingChanged;
        GameSystem.Instance.Event_TotalPopulationChanged += TotalPopulationChanged;
        GameSystem.Instance.Event_TotalWorkerChanged += TotalWorkerChanged;
        GameSystem.Instance.Event_TotalSoldierChanged += TotalSoldierChanged;
        GameSystem.Instance.Event_OwnedHeroCountChanged += TotalHeroChanged;

		recycledItemQueue = new Queue<CityDetailItem>(32);
		cityDetailSubItemPrefab = Resources.Load("Prefab/CityDetailSubItem") as GameObject;
		cityDetailSubSubItemPrefab = Resources.Load("Prefab/CityDetailSubSubItem") as GameObject;

        //AddBuilding
        buildingDetailItemList = new List<CityDetailItem>(GameSystem.Buildings.Count);
        // Every building is subscribed so it can add or remove its row later, but only built ones
        // (Level above 0) get a row now.
        foreach (Building building in GameSystem.Buildings.Values)
        {
            building.Event_NewBuilt += BuildingNewBuilt;
            building.Event_Destroy += BuildingDestory;
            if (building.Level > 0)
            {
                AddBuilding(building);
            }
        }
        buildingNumberItem.RepositionChild();
        //AddWorker
        workerDetailItemList = new List<CityDetailItem>(GameSystem.Workers.Count);
        foreach (Worker worker in GameSystem.Workers.Values)
        {
            worker.Event_PopulationCountChanged += PopulationCountChanged;
            // Civilians are skipped here because they are shown only in civilianNumberItem.
            if (worker.PopulationCount > 0 && worker.Id != WorkerId.Civilian)
            {
                AddWorker(worker);
            }
        }
        workerNumberItem.RepositionChild();
        civilianNumberItem.NumberText = GameSystem.GetWorkerCount(WorkerId.Civilian).ToString();

        //AddSoldier
        soldierDetailItemList = new List<CityDetailItem>(GameSystem.Soldiers.Count);
        foreach (Soldier soldier in GameSystem.Soldiers.Values)
        {
            soldier.Event_PopulationCountChanged += PopulationCountChanged;
            if (soldier.PopulationCount > 0)
            {
                AddSoldier(soldier);
            }
        }
        soldierNumberItem.RepositionChild();
        //AddHero
        heroDetailItemListDict = new Dictionary<int, List<CityDetailItem>>(5);
        heroQualityItemDict = new Dictionary<int, CityDetailItem>(5);
        heroQualityCountDict = new Dictionary<int, int>(5);
        // A quality group is created for every hero quality that appears, even if no hero of that
        // quality is owned yet. Such a group then shows a count of 0.
        foreach (Hero hero in GameSystem.Heros.Values)
        {
            // Seeding the count with 0 here makes AddHeroQualitCount always find the key during
            // this loop.
            if (!heroQualityItemDict.ContainsKey(hero.HeroData.Quality))
            {
                heroQualityCountDict.Add(hero.HeroData.Quality, 0);
                heroDetailItemListDict.Add(hero.HeroData.Quality, new List<CityDetailItem>());
                heroQualityItemDict.Add(hero.HeroData.Quality, AddHeroQualityItem(hero.HeroData.Quality));
            }
            // Every hero is subscribed, including unowned ones, so GainHero can add a row later
            // under a group that already exists.
            hero.Event_Gain += GainHero;
            hero.Event_Lose += LoseHero;
            if (hero.Level > 0)
            {
                AddHero(hero);
                AddHeroQualitCount(hero);
            }
        }
        // Group counts are written only after all heroes are counted, so each NumberText is set
        // once with its final value.
        foreach (var item in heroQualityCountDict)
        {
            heroQualityItemDict[item.Key].NumberText = item.Value.ToString();
            heroQualityItemDict[item.Key].RepositionChild();
        }
        heroNumberItem.RepositionChild();

        subCityDetailItemList = new List<CityDetailItem>(City.SubCityCount);
        //AddSubCity
        City.Instance.Event_SubCityCountChanged += SubCityRefresh;
        City.Instance.Event_LevelChanged += SubCityRefresh;
        SubCityRefresh();

		cityNameLabel.text = string.Format("{0}{1}",Player.PlayerName, City.CityClassText);

        // Includes inactive children, so section tweens that are currently hidden also trigger the
        // panel refresh when they finish.
        UIPlayTween[] uiPlayTweens = cityDetailItemTable.GetComponentsInChildren<UIPlayTween>(true);
        foreach (var item in uiPlayTweens)
        {
            EventDelegate.Add(item.onFinished, PlayTweenOnFinished);
        }

        // Runs both handlers once so the labels are filled before any event fires.
        CityLevelChanged();
        PlayerUpperChanged();

        if (Constant.ENABLE_FACEBOOK)
        {
            UISystem.AddFacebookShareButton(pageGameObject, new Vector3(-205, 213, 0), ButtonFacebookShareOnClick);
        }
    }

    /// <summary>
    /// Marks every panel under the table dirty after an expand or collapse tween ends, so the
    /// panels rebuild their contents at the new sizes.
    /// </summary>
    private void PlayTweenOnFinished()
    {
        UIPanel[] uiPanels = cityDetailItemTable.GetComponentsInChildren<UIPanel>(true);
        foreach (var item in uiPanels)
        {
            item.SetDirty();
        }
    }

    /// <summary>
    /// Adds one to the owned count for the hero's quality, creating the entry with 1 if that
    /// quality has no entry yet.
    /// </summary>
    private void AddHeroQualitCount(Hero hero)
    {
        if (heroQualityCountDict.ContainsKey(hero.HeroData.Quality))
        {
            heroQualityCountDict[hero.HeroData.Quality]++;
        }
        else
        {
            heroQualityCountDict.Add(hero.HeroData.Quality, 1);
        }
    }

    /// <summary>
    /// The cooldown only counts down while the page is visible. For example, a fetch followed by 10
    /// visible seconds and a stretch hidden still leaves 20 visible seconds before SubCitiesOnClick
    /// fetches again.
    /// </summary>
    public void Update()
    {
        if (IsVisible)
        {
            if (getSubCityTimer >= 0)
            {
                getSubCityTimer -= RealTime.deltaTime;
                if (getSubCityTimer < 0)
                {
                    getSubCityTimer = -1;
                }
            }
        }
    }

    /// <summary>
    /// Setting the timer to -1 clears the cooldown, so the next expand of the sub-city section
    /// fetches fresh data. The header shows count/limit, for example "3/6".
    /// </summary>
    public void SubCityRefresh()
    {
        getSubCityTimer = -1.0f;
        subCityNumberItem.NumberText = string.Format("{0}/{1}", City.SubCityCount, City.SubCityLimit);
    }

    /// <summary>
    /// Fetches the sub-city list right away, ignoring the cooldown and the city-class check that
    /// SubCityOnClick applies.
    /// </summary>
    public void ForceUpdateSubCity()
    {
        NetworkManager.GetSubCityInfo(GetSubCityInfoFinish);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        // Header totals are read again on every show, because these values can change while the
        // page is hidden.
        if (visible == true)
        {
            TotalBuildingChanged();
            populationNumberItem.NumberText = string.Format("{0}/{1}", GameSystem.TotalPopulation, GameSystem.TotalPopulationLimit);
            workerNumberItem.NumberText = GameSystem.TotalWorkerCount.ToString();
            soldierNumberItem.NumberText = GameSystem.TotalSoldierCount.ToString();
            heroNumberItem.NumberText = GameSystem.CurrentOwnedHeroCount.ToString();

            // If the sub-city section was left expanded, the flag is reset and its tween is played
            // again. The next SubCityOnClick then counts as an expand.
            if (subCityExpand)
            {
                subCityExpand = !subCityExpand;
                subCityNumberItem.GetComponent<UIPlayTween>().Play(true);
            }

            cityDetailScrollView.ResetPosition();
            // Starts the three-step reposition chain: queued inner sections, then queued outer
            // sections, then the whole table, each one frame apart.
            StartCoroutine(RepositionPrior1Item());
        }
    }

    /// <summary>
    /// 重排列最先级
    /// </summary>
    /// <returns></returns>
    IEnumerator RepositionPrior1Item()
    {
        // WaitForSeconds(0) still yields at least one frame, which lets rows added or moved this
        // frame settle before the tables measure them.
        yield return new WaitForSeconds(0.0f);
        foreach (var cityDetailItem in needRepositionItemPrior1)
        {
            cityDetailItem.RepositionChild();
        }
        // Cleared in the frame it was used, so a section queued before the next stage is kept.
        needRepositionItemPrior1.Clear();
        // The second stage is started only after the first one finishes, so inner tables have
        // their sizes before the outer sections lay them out.
        StartCoroutine(RepositionPrior2Item());
    }

    /// <summary>
    /// 重排列次级
    /// </summary>
    /// <returns></returns>
    IEnumerator RepositionPrior2Item()
    {
        yield return new WaitForSeconds(0.0f);
        foreach (var cityDetailItem in needRepositionItemPrior2)
        {
            cityDetailItem.RepositionChild();
        }
        needRepositionItemPrior2.Clear();
        StartCoroutine(RepositionPrior3Item());
    }

    /// <summary>
    /// 重排列最后级
    /// </summary>
    /// <returns></returns>
    IEnumerator RepositionPrior3Item()
    {
        yield return new WaitForSeconds(0.0f);
        // The outer table is repositioned last so it uses the final heights of every section.
        cityDetailItemTable.Reposition();
    }

    public void CloseButtonOnClick()
    {
        SetPageVisible(false, 0, 1);
    }

    /// <summary>
    /// Reuses a pooled row if there is one, moving it under the building section's sub-table;
    /// otherwise it creates one from the sub-sub-item prefab. The name starts with the building's
    /// numeric id, for example "12.BuildingDetailItem". Setting DataObject last binds the row to
    /// the building.
    /// </summary>
    public void AddBuilding(Building building)
    {
        CityDetailItem cityDetailItem = null;
        if (recycledItemQueue.Count > 0)
        {
            cityDetailItem = recycledItemQueue.Dequeue();
            cityDetailItem.transform.parent = buildingNumberItem.subItemTable.transform;
        }
        else
        {
            GameObject go = NGUITools.AddChild(buildingNumberItem.subItemTable.gameObject, cityDetailSubSubItemPrefab);
            cityDetailItem = go.GetComponent<CityDetailItem>();
        }

        cityDetailItem.name = string.Format("{0}.BuildingDetailItem", (int)building.Id);
        buildingDetailItemList.Add(cityDetailItem);

        cityDetailItem.DataObject = building;
    }

    /// <summary>
    /// Finds the row bound to this building, removes it from the list and parks it in the pool. The
    /// loop breaks right after the removal, so the changed list is not enumerated again. A building
    /// without a row is ignored.
    /// </summary>
    public void RemoveBuilding(Building building)
    {
        foreach (var cityDetailItem in buildingDetailItemList)
        {
            if (cityDetailItem.DataObject == building)
            {
                recycledItemQueue.Enqueue(cityDetailItem);
                buildingDetailItemList.Remove(cityDetailItem);
                cityDetailItem.transform.parent = recycle;
                break;
            }
        }
    }

    /// <summary>
    /// Same pooling as AddBuilding, but under the worker section, with the row named by the
    /// worker's numeric id.
    /// </summary>
    public void AddWorker(Worker worker)
    {
        CityDetailItem cityDetailItem = null;
        if (recycledItemQueue.Count > 0)
        {
            cityDetailItem = recycledItemQueue.Dequeue();
            cityDetailItem.transform.parent = workerNumberItem.subItemTable.transform;
        }
        else
        {
            GameObject go = NGUITools.AddChild(workerNumberItem.subItemTable.gameObject, cityDetailSubSubItemPrefab);
            cityDetailItem = go.GetComponent<CityDetailItem>();
        }

        cityDetailItem.name = string.Format("{0}.WorkerDetailItem", (int)worker.Id);
        workerDetailItemList.Add(cityDetailItem);

        cityDetailItem.DataObject = worker;
    }

    /// <summary>
    /// Recycles the row bound to this worker, if there is one. The break ends enumeration right
    /// after the list is changed.
    /// </summary>
    public void RemoveWorker(Worker worker)
    {
        foreach (var cityDetailItem in workerDetailItemList)
        {
            if (cityDetailItem.DataObject == worker)
            {
                recycledItemQueue.Enqueue(cityDetailItem);
                workerDetailItemList.Remove(cityDetailItem);
                cityDetailItem.transform.parent = recycle;
                break;
            }
        }
    }

    /// <summary>
    /// Same pooling as AddBuilding, but under the soldier section, with the row named by the
    /// soldier's numeric id.
    /// </summary>
    public void AddSoldier(Soldier soldier)
    {
        CityDetailItem cityDetailItem = null;
        if (recycledItemQueue.Count > 0)
        {
            cityDetailItem = recycledItemQueue.Dequeue();
            cityDetailItem.transform.parent = soldierNumberItem.subItemTable.transform;
        }
        else
        {
            GameObject go = NGUITools.AddChild(soldierNumberItem.subItemTable.gameObject, cityDetailSubSubItemPrefab);
            cityDetailItem = go.GetComponent<CityDetailItem>();
        }

        cityDetailItem.name = string.Format("{0}.SoldierDetailItem", (int)soldier.Id);
        soldierDetailItemList.Add(cityDetailItem);

        cityDetailItem.DataObject = soldier;
    }

    /// <summary>
    /// Recycles the row bound to this soldier, if there is one.
    /// </summary>
    public void RemoveSoldier(Soldier soldier)
    {
        foreach (CityDetailItem cityDetailItem in soldierDetailItemList)
        {
            if (cityDetailItem.DataObject == soldier)
            {
                recycledItemQueue.Enqueue(cityDetailItem);
                soldierDetailItemList.Remove(cityDetailItem);
                cityDetailItem.transform.parent = recycle;
                break;
            }
        }
    }

    /// <summary>
    /// Places the row under the group row for the hero's quality. That quality must already be in
    /// heroQualityItemDict and heroDetailItemListDict, or the lookup throws.
    /// </summary>
    public void AddHero(Hero hero)
    {
        CityDetailItem cityDetailItem = null;
        if (recycledItemQueue.Count > 0)
        {
            cityDetailItem = recycledItemQueue.Dequeue();
            cityDetailItem.transform.parent = heroQualityItemDict[hero.HeroData.Quality].subItemTable.transform;
        }
        else
        {
            GameObject go = NGUITools.AddChild(heroQualityItemDict[hero.HeroData.Quality].subItemTable.gameObject, cityDetailSubSubItemPrefab);
            cityDetailItem = go.GetComponent<CityDetailItem>();
        }

        cityDetailItem.name = string.Format("{0}.HeroDetailItemList", (int)hero.Id);
        heroDetailItemListDict[hero.HeroData.Quality].Add(cityDetailItem);

        cityDetailItem.DataObject = hero;
    }

    /// <summary>
    /// Searches every quality's list, because the hero's row is not looked up by quality here. The
    /// break leaves only the inner loop; the outer loop goes on, which is safe because a different
    /// list is being enumerated.
    /// </summary>
    public void RemoveHero(Hero hero)
    {
        foreach (List<CityDetailItem> item in heroDetailItemListDict.Values)
        {
            foreach (CityDetailItem cityDetailItem in item)
            {
                if (cityDetailItem.DataObject == hero)
                {
                    recycledItemQueue.Enqueue(cityDetailItem);
                    item.Remove(cityDetailItem);
                    cityDetailItem.transform.parent = recycle;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Always creates a new group row and never uses the pool. The name is built from 100 minus
    /// quality, so quality 4 gives "96.CityDetailSubItem" and quality 2 gives
    /// "98.CityDetailSubItem". In name order, higher qualities come first.
    /// </summary>
    public CityDetailItem AddHeroQualityItem(int quality)
    {
        CityDetailItem cityDetailItem = null;

        GameObject go = NGUITools.AddChild(heroNumberItem.subItemTable.gameObject, cityDetailSubItemPrefab);
        cityDetailItem = go.GetComponent<CityDetailItem>();
        cityDetailItem.NameText = LocalizationTool.GetText(string.Format("hero_quality_{0}", quality));
        cityDetailItem.name = string.Format("{0}.CityDetailSubItem", 100 - quality);

        return cityDetailItem;
    }

    /// <summary>
    /// Reuses a pooled row or creates one from the sub-item prefab. Only newly created rows get the
    /// click trigger. The name starts with the sub-city's level, and the sub-city section is queued
    /// for the second reposition stage.
    /// </summary>
    public void AddSubCity(SubCity subCity)
    {
        CityDetailItem cityDetailItem = null;
        if (recycledItemQueue.Count > 0)
        {
            cityDetailItem = recycledItemQueue.Dequeue();
            cityDetailItem.transform.parent = subCityNumberItem.subItemTable.transform;
        }
        else
        {
            GameObject go = NGUITools.AddChild(subCityNumberItem.subItemTable.gameObject, cityDetailSubItemPrefab);
            cityDetailItem = go.GetComponent<CityDetailItem>();

            UIEventTrigger nameButton = cityDetailItem.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(nameButton.onClick, SubCityDetailItemOnClick);
        }

        cityDetailItem.name = string.Format("{0}.SubCityDetailItemList", subCity.level);
        subCityDetailItemList.Add(cityDetailItem);
           
        cityDetailItem.DataObject = subCity;

        needRepositionItemPrior2.Add(subCityNumberItem);
    }

    void SubCityDetailItemOnClick()
    {
    }

    public void CityBelongInfoLabelOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Only an upper lord whose id is above PLAYER_UID_START is a player with a profile to
        // open; for an NPC upper the click only plays the sound.
        if (Player.UpperId > Constant.PLAYER_UID_START)
        {
            UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.upperCity, Player.UpperId, PKType.FromRanking);
        }
    }

    /// <summary>
    /// Moves every sub-city row to the pool and empties the list, then queues the section for
    /// repositioning.
    /// </summary>
    public void RemoveAllSubCity()
    {
        foreach (CityDetailItem cityDetailItem in subCityDetailItemList)
        {
            recycledItemQueue.Enqueue(cityDetailItem);
            cityDetailItem.transform.parent = recycle;
        }
        subCityDetailItemList.Clear();

        needRepositionItemPrior2.Add(subCityNumberItem);
    }

    /// <summary>
    /// Called when a building is built; the row is added now, and the section is laid out again the
    /// next time the page is shown.
    /// </summary>
    void BuildingNewBuilt(Building building)
    {
        AddBuilding(building);
        needRepositionItemPrior2.Add(buildingNumberItem);
    }

    void BuildingDestory(Building building)
    {
        RemoveBuilding(building);
        needRepositionItemPrior2.Add(buildingNumberItem);
    }

    /// <summary>
    /// Rows change only when an entry crosses between zero and a positive count. A count going from
    /// 3 to 5 changes nothing here, while 3 to 0 removes the row. The Check calls stop a row from
    /// being added twice or removed when absent. Civilian workers are ignored.
    /// </summary>
    void PopulationCountChanged(Population population)
    {
        if (population is Worker)
        {
            Worker worker = population as Worker;
            if (worker.Id != WorkerId.Civilian)
            {
                if (worker.PopulationCount <= 0)
                {
                    if (CheckWorkerExist(worker))
                    {
                        RemoveWorker(worker);
                        needRepositionItemPrior1.Add(workerNumberItem);
                        needRepositionItemPrior2.Add(populationNumberItem);
                    }
                }
                else
                {
                    if (!CheckWorkerExist(worker))
                    {
                        AddWorker(worker);
                        needRepositionItemPrior1.Add(workerNumberItem);
                        needRepositionItemPrior2.Add(populationNumberItem);
                    }
                }
            }
        }
        else if (population is Soldier)
        {
            Soldier soldier = population as Soldier;

            if (soldier.PopulationCount <= 0)
            {
                if (CheckSoldierExist(soldier))
                {
                    RemoveSoldier(soldier);
                    needRepositionItemPrior1.Add(soldierNumberItem);
                    needRepositionItemPrior2.Add(populationNumberItem);
                }
            }
            else
            {
                if (!CheckSoldierExist(soldier))
                {
                    AddSoldier(soldier);
                    needRepositionItemPrior1.Add(soldierNumberItem);
                    needRepositionItemPrior2.Add(populationNumberItem);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing if the hero already has a row. Otherwise it adds one to the quality count,
    /// updates the group label and then adds the row.
    /// </summary>
    void GainHero(Hero hero)
    {
        if (!CheckHeroExist(hero))
        {
            AddHeroQualitCount(hero);
            heroQualityItemDict[hero.HeroData.Quality].NumberText = heroQualityCountDict[hero.HeroData.Quality].ToString();
            AddHero(hero);
            needRepositionItemPrior1.Add(heroQualityItemDict[hero.HeroData.Quality]);
        }
    }

    /// <summary>
    /// Only a hero that still has a row lowers its quality count, so the count cannot drop for a
    /// hero that was never counted.
    /// </summary>
    void LoseHero(Hero hero)
    {
        if (CheckHeroExist(hero))
        {
            heroQualityCountDict[hero.HeroData.Quality]--;
            heroQualityItemDict[hero.HeroData.Quality].NumberText = heroQualityCountDict[hero.HeroData.Quality].ToString();
            RemoveHero(hero);
            needRepositionItemPrior1.Add(heroQualityItemDict[hero.HeroData.Quality]);
        }
    }

    /// <summary>
    /// Linear search over the worker rows by the bound DataObject.
    /// </summary>
    private bool CheckWorkerExist(Worker worker)
    {
        foreach (CityDetailItem item in workerDetailItemList)
        {
            if (item.DataObject == worker)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Linear search over the soldier rows by the bound DataObject.
    /// </summary>
    private bool CheckSoldierExist(Soldier soldier)
    {
        foreach (CityDetailItem item in soldierDetailItemList)
        {
            if (item.DataObject == soldier)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches the rows of every quality, because membership is checked by the bound DataObject
    /// alone.
    /// </summary>
    private bool CheckHeroExist(Hero hero)
    {
        foreach (List<CityDetailItem> item in heroDetailItemListDict.Values)
        {
            foreach (CityDetailItem detailItem in item)
            {
                if (detailItem.DataObject == hero)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The level of the last entry in the city level data is taken as the maximum level. Below it,
    /// the level-up hint and the preview button are shown. At the maximum, a localized "no higher
    /// class" text is used, or a built-in text when that key is missing.
    /// </summary>
    private void CityLevelChanged()
    {
        List<CityLevelData> cityLevelDatas = DataManager.GetCityLevelDatas().list;
        if (City.CityLevel < cityLevelDatas[cityLevelDatas.Count - 1].Level)
        {
            cityLevelUpInfoLabel.gameObject.SetActive(true);
            // The sub-city requirement label is hidden in both branches, but its text is still
            // refreshed below the maximum level.
            subCityRequireInfoLabel.gameObject.SetActive(false);

            cityLevelLabel.text = City.CityNameText;
            cityLevelUpInfoLabel.text = "[623602]" + LocalizationTool.GetText("city_upgrade_need") + "[-]";

            RefreshSubCityRequireInfo();
        }
        else
        {
            cityLevelLabel.text = City.CityNameText;
            if (LocalizationTool.HasKey("no_higher_city_class"))
            {
                cityLevelUpInfoLabel.text = string.Format("[623602]{0}[-]", LocalizationTool.GetText("no_higher_city_class"));
            }
            else
            {
                cityLevelUpInfoLabel.text = "[623602]您已经升到最高级领地啦[-]";
            }
            
            subCityRequireInfoLabel.gameObject.SetActive(false);
        }

        int i = 0;
        // Fills one building slot per required building, in the order of NeedBuildingList, and
        // hides the rest. NeedBuildingList must not have more entries than
        // cityLevelUpBuildingItems. For example, 3 needs and 5 slots leave slots 3 and 4 hidden.
        foreach (Pair<int, int> pair in City.CityLevelData.NeedBuildingList)
        {
            cityLevelUpBuildingItems[i].Building = GameSystem.Buildings[(BuildingId)pair.d1];
            cityLevelUpBuildingItems[i].gameObject.SetActive(true);
            ++i;
        }
        for (; i < cityLevelUpBuildingItems.Length; ++i)
        {
            cityLevelUpBuildingItems[i].gameObject.SetActive(false);
        }
        cityNameLabel.text = string.Format("{0}{1}", Player.PlayerName, City.CityClassText);
        buttonPreviewUpgrade.SetActive(City.CityLevel < cityLevelDatas[cityLevelDatas.Count - 1].Level);
    }

    /// <summary>
    /// The requirement is half the sub-city limit, using integer division, so a limit of 5 gives 2.
    /// The number uses one color tag when SubCityCount has reached it and a different one when it
    /// has not.
    /// </summary>
    private void RefreshSubCityRequireInfo()
    {
        if (City.SubCityCount >= (City.CityLevelData.SubcityLimit / 2))
        {
            subCityRequireInfoLabel.text = string.Format("[723602]" + LocalizationTool.GetText("sub_city_amount_") + "[-]", "[5e8621]" + (City.CityLevelData.SubcityLimit / 2).ToString() + "[-]");
        }
        else
        {
            subCityRequireInfoLabel.text = string.Format("[723602]" + LocalizationTool.GetText("sub_city_amount_") + "[-]", "[BB0000]" + (City.CityLevelData.SubcityLimit / 2).ToString() + "[-]");
        }
    }

    /// <summary>
    /// Picks one of three localized formats for the upper lord: a player, a normal NPC, or an NPC
    /// whose city data names a satrap hero. The satrap stays 0 when there is no NPC city data, and
    /// the normal-NPC format is used when no hero data is found.
    /// </summary>
    private void PlayerUpperChanged()
    {
        if (Player.UpperId > Constant.PLAYER_UID_START)
        {
            //玩家
            cityBelongInfoLabel.text = string.Format(LocalizationTool.GetText("city_details_belong_upper_is_player"), 
				Player.BelongStateText, Player.BelongAreaText, string.Empty, Player.UpperPlayerNameText);
                
        }
        else
        {
            NPCCityData npcCityData = DataManager.GetNPCCityData(Player.UpperId);

            int satrap = 0;

            if (npcCityData != null)
            {
                satrap = npcCityData.Satrap;
            }

            HeroData satrapHeroData = DataManager.GetHeroData(satrap);

            if (satrapHeroData == null)
            {
                //普通NPC
                cityBelongInfoLabel.text = string.Format(LocalizationTool.GetText("city_details_belong_upper_is_normal_npc"), Player.BelongStateText, Player.BelongAreaText);
            }
            else
            {
                //州牧NPC
                cityBelongInfoLabel.text = string.Format(LocalizationTool.GetText("city_details_belong_upper_is_state_npc"), Player.BelongStateText, Player.BelongAreaText, Player.UpperPlayerNameText);
            }
        }
    }

    private void TotalBuildingChanged()
    {
        buildingNumberItem.NumberText = GameSystem.TotalBuildingCount.ToString();
    }

    private void TotalPopulationChanged()
    {
        populationNumberItem.NumberText = string.Format("{0}/{1}", GameSystem.TotalPopulation, GameSystem.TotalPopulationLimit);
    }

    private void CivilianCountChanged(Population population)
    {
        civilianNumberItem.NumberText = population.PopulationCount.ToString();
    }

    private void TotalWorkerChanged()
    {
        workerNumberItem.NumberText = GameSystem.TotalWorkerCount.ToString();
    }

    private void TotalSoldierChanged()
    {
        soldierNumberItem.NumberText = GameSystem.TotalSoldierCount.ToString();
    }

    private void TotalHeroChanged()
    {
        heroNumberItem.NumberText = GameSystem.CurrentOwnedHeroCount.ToString();
    }

    #region OnClick Event
    /// <summary>
    /// Each click flips the expand flag, but a fetch runs only when expanding, when the cooldown
    /// has expired, and when CityClass is at least 2.
    /// </summary>
    public void SubCityOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        subCityExpand = !subCityExpand;
        if (subCityExpand && getSubCityTimer < 0 && City.CityClass >= 2)
        {
            NetworkManager.GetSubCityInfo(GetSubCityInfoFinish);
        }
    }

    public void PreviewLevelUpButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Opens the level-up view for the next level. The preview button is only active below the
        // maximum level.
        UISystem.Instance.cityLevelUpUI.ShowCityLevelUpContent(City.CityLevel + 1, true);
    }
    #endregion

    /// <summary>
    /// 拉取子城市列表
    /// </summary>
    public void GetSubCityInfoFinish(JsonObject data)
    {
        // Does nothing unless the response code is CODE_OK. The cooldown then stays expired, so
        // the next expand tries again.
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetSubCityInfoFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The local sub-city list is rebuilt from the "subs" array, and every row is recycled
            // and created again from it.
            City.SubCitys.Clear();
            JsonArray jsonArray = data["subs"] as JsonArray;
            foreach (JsonObject subCityJsonObject in jsonArray)
            {
                SubCity subCity = new SubCity();
                subCity.name = Convert.ToString(subCityJsonObject["subNick"]);
                subCity.level = Convert.ToInt32(subCityJsonObject["subLevel"]);
                subCity.playerId = Convert.ToInt32(subCityJsonObject["uid"]);
                subCity.tbid = Convert.ToInt32(subCityJsonObject["tbid"]);
                City.SubCitys.Add(subCity);
            }
            RemoveAllSubCity();
            foreach (SubCity subCity in City.SubCitys)
            {
                AddSubCity(subCity);
            }

            City.SubCityCount = City.SubCitys.Count;

            // The cooldown starts only after a successful fetch.
            getSubCityTimer = GET_SUBCITY_INTERVAL;
        }
    }

    public void ButtonFacebookShareOnClick()
    {
        // Stores the task data for the share, then fills the description format with the current
        // city level before passing title and description to the Android share call.
        Facebook.SharingTaskData = DataManager.GetFBTaskData(20);
        string title = TextManager.GetText("fb_share_title");
        string text = TextManager.GetText(string.Format("fb_share_description_{0}", 0));
        string description = string.Format(text, City.CityLevel.ToString());

        AndroidInterfaces.CallFacebookShare(title, description);
    }
}
