/*
 * Drives the screen shown before a fight. It loads an enemy, which is either a searched player
 * city for Invade or a swipeable list of robbers for AttackRobber and RelicExploration, then shows
 * its army, rewards and costs and starts a fight or a sweep through NetworkManager. BattleType is
 * set by the opening screen before SetPageVisible(true), and it picks the layout in
 * SwitchBattleUI, the enemy lists returned by the CurrentEnemyArmys getters and the branch most
 * button handlers take. Invade data flows InvadeFind, InvadeFindFinish, SearchEnd,
 * AddEnemyHeroAndArmys, and robber data flows GetRobberInfo, ParsingEnemyInfo, NextRobberAlive,
 * RefreshRobberListInfo into GameSystem.robberDataList and pooled pages. The static
 * currentRobberItem names the robber that attack, sweep and CallFight act on, and Init must run
 * before use because it loads the prefabs and subscribes to city, AP and sweep-card events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GOLib;
using SimpleJson;
using UnityEngine;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;

public class PreBattleUI : BaseUI
{
	/// <summary>
	/// Raised after a sweep marks a robber defeated and after every robber list update in
	/// NextRobberAlive, so listeners can recount robbers; each call site checks it for null first.
	/// </summary>
	public Action Event_RobberCountChanged;
	public GameObject invadePage;
	public GameObject robberPage;
	public GameObject rewardRegion;
	public GameObject armyRegion;
	
	public PreBattleUI()
	{
		
	}
	
	/// <summary>
	/// When true, the next AttackRobber search fetches robber info from the server again instead of
	/// showing the cached pages; CityLevelChanged sets it and NextRobberAlive clears it once a live
	/// robber exists.
	/// </summary>
	public bool RobberDataDirty
	{
		get { return robberDataDirty; }
		set { robberDataDirty = value; }
	}
	
	public UIScrollView enemyInfoScrollView;
	public SpringPanel enemyInfoSpring;
	public GameObject invadeBG;
	public GameObject buttonSearch;
	public GameObject buttonAttack;
	public GameObject buttonSweep;
	public UILabel consumeApLabel;
	public UILabel consumeSweepCardLabel;

	public HeadIconForScaleItem headIconItem;

	public UILabel enemyNameLabel;
	public UILabel familyLabel;
	public UILabel fightingForceLabel;
	public UILabel towerValueLabel;
	public UILabel wallValueLabel;
	
	public UISprite rewardVassalClassSprite; 
	public UILabel rewardVassalNameLabel;
	public List<RequiredResourceItem> rewardResources;
	
	public UISprite taxResourceSprite;
	public UISlider taxSlider;
	public UILabel taxSliderValueLabel;
	
	public UITable enemyArmyTable;
	public GameObject showArmyInfoButton;
	public GameObject showRewardInfoButton;
	public Transform recycle;
	
	/// <summary>
	/// Passed to battleUI.BattleFieldPrepare as the opponent id; SearchEnd sets it from the
	/// server's player data, while robber attacks set -1 in ButtonAttackOnClick and 0 in CallFight.
	/// </summary>
	public int PeerUid
	{
		get { return peerUid; }
		set { peerUid = value; }
	}
	
	public string PeerName
	{
		get { return peerName; }
		set { peerName = value; }
	}
	
	/// <summary>
	/// For robbers this is built by putting the digit 2 in front of leaderHeroId, so leaderHeroId
	/// 105 gives 2105; for invaded players it comes from the server or from the player name.
	/// </summary>
	public int PeerHeadIconId
	{
		get { return peerHeadIconId; }
		set { peerHeadIconId = value; }
	}
	
	public Dictionary<HeroId, Hero> MyBattleHero
	{
		get { return myBattleHero; }
	}
	
	public Dictionary<HeroId, Hero> EnemyBattleHero
	{
		get { return enemyBattleHero; }
	}
	
	
	public List<Soldier> CurrentMyArmys
	{
		get { return mySoldiers; }
	}
	
	public List<Soldier> CurrentOriginMyArmys
	{
		get { return originMySoldiers; }
	}
	
	/// <summary>
	/// Chooses the enemy army by BattleType: the lists filled by AddEnemyHeroAndArmys for
	/// player-style fights, or the soldiers of the robber on the current page for robber and relic
	/// fights; other types give null. The robber branches dereference currentRobberItem, so
	/// ResetRobberPosition or a swipe must have set it before this is read in those modes.
	/// </summary>
	public List<Soldier> CurrentEnemyArmys
	{
		get
		{
			if (BattleType == BattleType.Invade
				|| BattleType == BattleType.PK
				|| BattleType == BattleType.None
				|| BattleType == BattleType.PreAttackCity
				|| BattleType == BattleType.FamilyFightTeam
				|| battleType == BattleType.FamilyArena)
			{
				return EnemySoldiers;
			}
			else if (BattleType == BattleType.AttackRobber)
			{
				return currentRobberItem.Robber.soldiers;
			}
			else if (battleType == BattleType.RelicExploration )
			{
				return currentRobberItem.Robber.soldiers;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Same split as CurrentEnemyArmys, but the robber branches return null when no robber page is
	/// current. For robbers, originSoldiers holds the same Soldier objects as soldiers, so the two
	/// lists differ only for invade data that carries begin values.
	/// </summary>
	public List<Soldier> CurrentOriginEnemyArmys
	{
		get
		{
			if (BattleType == BattleType.Invade
				|| BattleType == BattleType.PK
				|| BattleType == BattleType.None
				|| BattleType == BattleType.PreAttackCity
				|| BattleType == BattleType.FamilyFightTeam
				|| BattleType == BattleType.FamilyArena)
			{
				return OriginEnemySoldiers;
			}
			else if (BattleType == BattleType.AttackRobber)
			{
				if (currentRobberItem == null)
				{
					return null;
				}
				return currentRobberItem.Robber.originSoldiers;
			}
			else if (BattleType == BattleType.RelicExploration)
			{
				if (currentRobberItem == null)
				{
					return null;
				}
				return currentRobberItem.Robber.originSoldiers;
			}
			return null;
		}
	}

	/// <summary>
	/// Battle slot positions parallel to CurrentEnemyArmys: entry i is the server's pos for soldier
	/// i, and only entries with pos above zero appear.
	/// </summary>
	public List<int> EnemySoldierPos
	{
		get
		{
			if (BattleType == BattleType.Invade
				|| BattleType == BattleType.PK
				|| BattleType == BattleType.None
				|| BattleType == BattleType.PreAttackCity
				|| BattleType == BattleType.FamilyFightTeam
				|| BattleType == BattleType.FamilyArena)
			{
				return enemySoldierPos;
			}
			else if (BattleType == BattleType.AttackRobber)
			{
				return currentRobberItem.Robber.armyPos;
			}
			else if (BattleType == BattleType.RelicExploration)
			{
				return currentRobberItem.Robber.armyPos;
			}
			return null;
		}
	}
	
	public List<int> MySoldierPos
	{
		get { return mySoldierPos; }
	}

	public UIScrollView robberDetailScrollView;
	public ArrowIndicatorItem arrowIndicatorItem;
	
	public GameObject RobberArmyItemPrefab
	{
		get { return robberArmyItemPrefab; }
	}
	
	public List<Soldier> EnemySoldiers
	{
		get { return enemySoldiers; }
	}
	
	public List<Soldier> OriginEnemySoldiers
	{
		get { return originEnemySoldiers; }
	}
	
	/// <summary>
	/// ParsingEnemyInfo also reads this to decide whether the robber JSON carries isBoss, isWin and
	/// Quality, and FightCallback forwards the value in effect when the server reply arrives.
	/// </summary>
	public BattleType BattleType
	{
		get { return battleType; }
		set { battleType = value; }
	}
	
	public PKType PkType
	{
		get { return pkType; }
		set { pkType = value; }
	}
	
	public string PreAttackCityTarget
	{
		get { return preAttackCityTarget; }
		set { preAttackCityTarget = value; }
	}
	
	public ParticleSystem particle;
	public TweenScale searchedTween;
	public TweenScale searchingTween;
	public Animation searchButtonAnimation;
	public TweenAlpha invadePanelTween;
	public TweenAlpha invadeListPanelTween;
	public TweenAlpha magnifierTween;
	public Transform invadeHelpTransform;
	public Transform robberHelpTransform;

	private int peerUid;
	private string peerName;
	private int peerHeadIconId;
	
	/// <summary>
	/// The enemy lists are cleared and refilled by AddEnemyHeroAndArmys; the constructor capacities
	/// only presize the collections.
	/// </summary>
	private Dictionary<HeroId, Hero> myBattleHero = new Dictionary<HeroId, Hero>(20);
	private Dictionary<HeroId, Hero> enemyBattleHero = new Dictionary<HeroId, Hero>(20);
	private List<Soldier> mySoldiers = new List<Soldier>(5);
	private List<Soldier> originMySoldiers = new List<Soldier>(5);
	private List<int> mySoldierPos = new List<int>(5);
	private List<Soldier> enemySoldiers = new List<Soldier>(5);
	private List<Soldier> originEnemySoldiers = new List<Soldier>(5);
	private List<int> enemySoldierPos = new List<int>(5);

	private GameObject enemyArmyItemPrefab;
	private GameObject enemyArmySubItemPrefab;
	/// <summary>
	/// Rows currently shown under enemyArmyTable. AddEnemyHeroAndArmys moves every row into the
	/// recycle queues and under the recycle transform instead of destroying it, and AddSoldierItem
	/// and AddHeroItem dequeue from those queues before creating a new prefab instance.
	/// </summary>
	private List<ArmySimpleInfoItem> soldierDetailItemList = new List<ArmySimpleInfoItem>(5);
	private List<ArmySimpleInfoItem> heroDetailItemList = new List<ArmySimpleInfoItem>(5);
	private Queue<ArmySimpleInfoItem> recycledSoldierItemQueue = new Queue<ArmySimpleInfoItem>(5);
	private Queue<ArmySimpleInfoItem> recycledHeroItemQueue = new Queue<ArmySimpleInfoItem>(10);
	/// <summary>
	/// Rows waiting for layout. Hero rows (Prior1) are laid out a frame before the soldier rows
	/// that contain them (Prior2), and the table is laid out last, because each level's size
	/// depends on its children.
	/// </summary>
	private List<ArmySimpleInfoItem> needRepositionItemPrior1 = new List<ArmySimpleInfoItem>(5);
	private List<ArmySimpleInfoItem> needRepositionItemPrior2 = new List<ArmySimpleInfoItem>(5);
	/// <summary>
	/// False from SearchAnimationStart until SearchEnd finishes or CheckDelayTime times out after 5
	/// seconds. While false, Search and Attack in Invade mode do nothing, so a second search can't
	/// overlap the running animation.
	/// </summary>
	private bool isInvadeButtonValid = true;

	private GameObject robberSummaryPrefab;
	private GameObject robberArmyItemPrefab;
	private GameObject robberDetailItemPrefab;
	
	/// <summary>
	/// Pool and live list of robber pages. The order of robberItemList is the page order in
	/// robberDetailList, so index i is the page at clipOffset.x = i * SCREEN_WIDTH that the drag
	/// handlers compute.
	/// </summary>
	private Queue<RobberDetailItem> recycledRobberItemQueue = new Queue<RobberDetailItem>(6);
	private List<RobberDetailItem> robberItemList = new List<RobberDetailItem>(6);
	private bool robberDataDirty = true;
	/// <summary>
	/// True until the first robber fetch after Init completes. It stops NextRobberAlive from
	/// showing the page or the no-robber dialog, so the background load started by Init stays
	/// silent.
	/// </summary>
	private bool isFirstTimePullRobberData = true;

	private BattleType battleType;
	private PKType pkType;
	private string preAttackCityTarget;
	
	/// <summary>
	/// Per-frame hook that Update runs. SearchAnimationStart attaches CheckDelayTime here, and
	/// SearchEnd or the timeout detach it; delayTime counts seconds since the search started.
	/// </summary>
	private Action UpdateFunc;
	private float delayTime;
	
	/// <summary>
	/// Registers the instance with UISystem and starts hidden; prefab loading and event hookup wait
	/// for Init.
	/// </summary>
	private void Awake()
	{
		UISystem.Instance.preBattleUI = this;
		pageGameObject.SetActive(false);
	}
	
	/// <summary>
	/// Swipe paging for the robber list: the drag start records the page, and the drag end snaps to
	/// a neighbouring page.
	/// </summary>
	private void Start()
	{
		
		robberDetailScrollView.onDragStarted += HandleOnDragStarted;
		robberDetailScrollView.onDragFinished += HandleOnDragFinished;
	}
	
	public UIPanel buttonPanel;
	public UIPanel particleEffectPanel;
	/// <summary>
	/// Static, so it is shared and outlives the instance. ResetRobberPosition sets it to the first
	/// page or null, and HandleOnDragFinished sets it to the page swiped to.
	/// </summary>
	public static RobberDetailItem currentRobberItem;
	
	private void Update()
	{
		if (UpdateFunc != null)
		{
			UpdateFunc();
		}
		
		// refreshRobberArmyListCount is reset to 0 after the robber list changes. While the page
		// is visible it counts frames: it becomes 1 on the next frame and 2 on the one after,
		// which refreshes the current page's army list once, two frames after the list was
		// rebuilt.
		if (IsVisible && refreshRobberArmyListCount < 2)
		{
			refreshRobberArmyListCount++;
			if (refreshRobberArmyListCount >= 2)
			{
				if (currentRobberItem != null)
				{
					currentRobberItem.RefreshArmyList();
				}
			}
		}
	}
	
	/// <summary>
	/// Each prefab is loaded only when not already cached. The event subscriptions below have no
	/// matching removal here, so each call adds another handler; call Init once per instance.
	/// </summary>
	public void Init()
	{
		if (enemyArmyItemPrefab == null)
		{
			enemyArmyItemPrefab = Resources.Load("Prefab/EnemyArmyItem") as GameObject;
		}
		
		if (enemyArmySubItemPrefab == null)
		{
			enemyArmySubItemPrefab = Resources.Load("Prefab/EnemyArmySubItem") as GameObject;
		}
		
		if (robberSummaryPrefab == null)
		{
			robberSummaryPrefab = Resources.Load("Prefab/RobberSummaryItem") as GameObject;
		}
		
		if (robberArmyItemPrefab == null)
		{
			robberArmyItemPrefab = Resources.Load("Prefab/RobberArmyItem") as GameObject;
		}
		
		if (robberDetailItemPrefab == null)
		{
			robberDetailItemPrefab = Resources.Load("Prefab/RobberDetailItem") as GameObject;
		}
		
		City.Instance.Event_LevelChanged += CityLevelChanged;
		Player.Instance.Event_APChanged += PlayerAPChanged;
		// Marks the coming fetch as the initial one, so NextRobberAlive neither shows the page nor
		// shows the no-robber dialog for this load.
		isFirstTimePullRobberData = true;
		NetworkManager.GetRobberInfo(GetRobberInfoFinish);
		GameSystem.Resources[ResourceId.SweepCard].Event_CountChanged += RefreshSweepCardCostLabel;
	}
	
	/// <summary>
	/// Showing the page rebuilds the layout for the current BattleType and switches the music;
	/// hiding only defers to the base class.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		
		if(visible)
		{
			SwitchBattleUI();
			SoundSystem.Instance.PlayBgmPrebattle(false);
		}
	}
	
	public void ButtonRetreatOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		ButtonCloseOnClick();
	}
	
	/// <summary>
	/// A sweep is an instant win that costs one sweep card. Robber mode checks, in this order, that
	/// a robber page is current, that it is not a boss, that a card is left and that AP is enough,
	/// and a lack of AP offers to buy AP instead. Relic mode checks cards, then the relic type, and
	/// sweeps a Bandit only while CurrentStep is below RELIC_EXPLORATION_STEP_MAX; it does not
	/// check AP here.
	/// </summary>
	public void ButtonSweepOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (BattleType == BattleType.AttackRobber)
		{
			if( currentRobberItem != null )
			{
				if(!currentRobberItem.Robber.isBoss)
				{
					if (GameSystem.Resources[ResourceId.SweepCard].ResourceCount >= 1)
					{
						if (Player.AP >= Constant.AP_COST_OF_ROBBER)
						{
							NetworkManager.RobberSweep(currentRobberItem.Robber.id, RobberSweepFinish);
						}
						else
						{
							// The purchases left are the VIP ApBuyPlus minus the APBuyTimes
							// already used, so 8 allowed with 3 bought shows 5; the player's
							// answer goes to ConfirmBuyAPResult.
							UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap") + "\n" + 
								string.Format(LocalizationTool.GetText("remaining_ap_times_"), 
								              DataManager.GetVipData(Player.Vip).ApBuyPlus - Player.APBuyTimes),
						    	null, Player.BuyAPYuanBaoCost(), ConfirmStyle.Yes,
						    	ConfirmBuyAPResult);
						}
					}
					else
					{
						UISystem.ShowDialog(TextManager.GetText("no_enough_sweep_card"));
					}
				}
				else
				{
					UISystem.ShowDialog(TextManager.GetText("can_not_sweep_robber_boss"));
				}
			}
		}
		else if(BattleType == BattleType.RelicExploration)
		{
			if ( currentRobberItem != null )
			{
				if (GameSystem.Resources[ResourceId.SweepCard].ResourceCount >= 1)
				{
					if (UISystem.Instance.remainExplorationUI.currentItem.Type == (int)RelicType.Bandit)
					{
						if (UISystem.Instance.remainExplorationUI.CurrentStep < Constant.RELIC_EXPLORATION_STEP_MAX)
						{
							NetworkManager.RelicRobberSweep(currentRobberItem.Robber.id, RelicRobberSweepFinish);
						}
					}
					else if (UISystem.Instance.remainExplorationUI.currentItem.Type == (int)RelicType.Boss)
					{
						UISystem.ShowDialog(TextManager.GetText("relic_boss_canot_sweep"));
					}
					else
					{
						UISystem.ShowDialog(TextManager.GetText("relic_robber_boss_canot_sweep"));
					}
				}
				else
				{
					UISystem.ShowDialog(TextManager.GetText("no_enough_sweep_card"));
				}
			}
		}
	}

	/// <summary>
	/// On success it removes the swept relic entry, sets the count given by resid and resnum,
	/// stores relicWinEnemy and credits the rewards. Any other code is only logged.
	/// </summary>
	public void RelicRobberSweepFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("Relic_RobberSweepFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			UISystem.Instance.remainExplorationUI.RemoveExplorationItem();
			int resId = Convert.ToInt32(data["resid"]);
			int resNum = Convert.ToInt32(data["resnum"]);
			// SetResourceCount overwrites the count with the server's value, whereas the reward
			// loop below adds amounts with ChangeResourceCount.
			GameSystem.SetResourceCount((ResourceId)resId, resNum);
			UISystem.Instance.remainExplorationUI.WinEnemy = Convert.ToInt32(data["relicWinEnemy"]);
			
			JsonObject reward = data["reward"] as JsonObject;
			JsonArray types = reward["type"] as JsonArray;
			JsonArray ids = reward["id"] as JsonArray;
			JsonArray nums = reward["num"] as JsonArray;
			
			// Each reward is stored as (item type, (id, count)), for props and resources only.
			// HeroSoul and Hero rewards are skipped.
			List<Pair<int, Pair<int, int>>> rewardPair = new List<Pair<int, Pair<int, int>>>();
			
			// types, ids and nums are parallel arrays, and index i of each describes one reward;
			// for example types[0] = Resource, ids[0] = 3 and nums[0] = 500 add 500 of resource 3.
			for (int i = 0; i < types.Count; i++)
			{
				int type = Convert.ToInt32(types[i]);
				int id = Convert.ToInt32(ids[i]);
				int num = Convert.ToInt32(nums[i]);
				
				switch ((ItemType)type)
				{
				case ItemType.Prop:
					// A prop is credited to the resource its PropId maps to, but the dialog entry
					// keeps the prop type and the prop id.
					GameSystem.ChangeResourceCount(GameSystem.Props[(PropId)id].Resource.Id, num);
					rewardPair.Add(new Pair<int, Pair<int, int>>((int)ItemType.Prop, new Pair<int, int>(id, num)));
					break;
				case ItemType.Resource:
					GameSystem.ChangeResourceCount((ResourceId)id, num);
					rewardPair.Add(new Pair<int, Pair<int, int>>((int)ItemType.Resource, new Pair<int, int>(id, num)));
					break;
				case ItemType.HeroSoul:
					break;
				case ItemType.Hero:
					break;
				}
			}
			// One dialog for the whole sweep, also with no rewards, so that closing it always
			// brings the exploration page back.
			UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ConvertPairDataToRewardData(rewardPair), false, string.Empty, RelicSweepConfirmFinish, RelicSweepConfirmFinish);
		}
	}

	/// <summary>
	/// On success it credits the ress and reward entries as amounts to add, updates AP, the win
	/// count and the sweep card count, then marks the current robber defeated and removes its page.
	/// Any other code is only logged.
	/// </summary>
	public void RobberSweepFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RobberSweepFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			object value;
			List<Pair<int, Pair<int, int>>> rewardPair = new List<Pair<int, Pair<int, int>>>();
			
			if( data.TryGetValue("ress", out value) )
			{
				JsonArray resourceDatas = data["ress"] as JsonArray;
				foreach (JsonObject resourceData in resourceDatas)
				{
					GameSystem.ChangeResourceCount((ResourceId)Convert.ToInt32(resourceData["rid"]), Convert.ToInt32(resourceData["num"]));
					// Each ress entry is read twice, once to credit it and once to build its
					// dialog entry.
					rewardPair.Add(new Pair<int, Pair<int, int>>((int)ItemType.Resource, new Pair<int, int>(Convert.ToInt32(resourceData["rid"]), Convert.ToInt32(resourceData["num"]))));
				}
			}
			if( data.TryGetValue("reward", out value) )
			{
				JsonArray rewardDatas = data["reward"] as JsonArray;
				foreach (JsonObject rewardDatasItem in rewardDatas)
				{
					ResourceId resourceid = (ResourceId)Convert.ToInt32(rewardDatasItem["id"]);
					int resourceNum = Convert.ToInt32(rewardDatasItem["num"]);
					
					GameSystem.ChangeResourceCount(resourceid, resourceNum);
					rewardPair.Add(new Pair<int, Pair<int, int>>((int)ItemType.Resource, new Pair<int, int>((int)resourceid, resourceNum)));
				}
				// The dialog lists the ress entries as well, since both loops append to
				// rewardPair. Without a reward key no dialog appears, even if ress had entries.
				UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ConvertPairDataToRewardData(rewardPair), false, string.Empty, SweepConfirmFinish, null);
			}
			
			// The server's AP value is applied only when none of the mail, attack-city or family
			// screens is showing a PK log.
			if (!UISystem.Instance.mailUI.showPkLog && !UISystem.Instance.attackCityUI.ShowPKLog && !UISystem.Instance.familyUI.ShowPkLog )
			{
				if(data.TryGetValue("newAPValue", out value))
				{
					Player.APFloat = Convert.ToSingle(data["newAPValue"]);
				}
			}
			
			if(data.TryGetValue("nRobberWin", out value) )
			{
				Player.RobberWinTimes = Convert.ToInt32(data["nRobberWin"]);
			}
			
			// Unlike the optional keys above, leftSweepNum is read directly, so the response has
			// to include it.
			GameSystem.SetResourceCount(ResourceId.SweepCard, Convert.ToInt32(data["leftSweepNum"]));
			
			// RefreshRobberListInfo skips robbers marked defeated, so a later rebuild from
			// robberDataList won't bring this robber back.
			currentRobberItem.Robber.defeated = true;
			if( Event_RobberCountChanged != null )
			{
				Event_RobberCountChanged();
			}
			if ( GameSystem.HasRobberAlive() )
			{
				UISystem.Instance.mainUI.CheckHomeButtonShake();
			}
			UISystem.Instance.armyGroupUI.CheckButtonShakeNotify();
			RemoveDefeatedRobber();
			// Restarts the two-frame countdown in Update, so whichever page becomes the first one
			// gets its army list refreshed.
			refreshRobberArmyListCount = 0;
		}
	}

	/// <summary>
	/// Frames counted in Update since the robber list last changed; 0 and 1 mean a refresh is still
	/// due, and 2 means it has run.
	/// </summary>
	private int refreshRobberArmyListCount = 0;
	
	/// <summary>
	/// Runs when the robber reward dialog is confirmed. If the city screen needs to show the robber
	/// boss and the page stack can be popped back to the main UI, the city page is shown again.
	/// </summary>
	public void SweepConfirmFinish()
	{
		if (UISystem.Instance.cityUI.NeedShowRobberBoss
		    && UISystem.PopPageStopAt(UISystem.Instance.mainUI))
		{
			UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
		}
	}
	
	/// <summary>
	/// Handles both confirm and close of the relic reward dialog, so either way the stack returns
	/// to the exploration page with its top info and lighting effect restored.
	/// </summary>
	public void RelicSweepConfirmFinish()
	{
		if (UISystem.PopPageStopAt(UISystem.Instance.remainExplorationUI))
		{
			UISystem.Instance.remainExplorationUI.SetPageVisible(true, 0, 0);
			UISystem.Instance.remainExplorationUI.ShowTopInfo(true);
			UISystem.Instance.remainExplorationUI.ShowLightingFX();
		}
	}
	
	/// <summary>
	/// Search means something different in each mode. Invade asks the server for a new target, and
	/// the first use also shows a one-time help tip. AttackRobber shows the cached robbers or
	/// fetches them again when dirty, and RelicExploration parses the current relic entry's enemy
	/// JSON as a robber list.
	/// </summary>
	public void ButtonSearchOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		switch (battleType)
		{
		case BattleType.AttackCity :
			break;	
		case BattleType.Invade:
		{
			if( OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.invade) == false )
			{
				OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.invade, true);
				UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_invade"),
				                               LocalizationTool.GetText("once_help_title_invade"), invadeHelpTransform);
			}
			if (isInvadeButtonValid)
			{
				SearchAnimationStart();
				NetworkManager.InvadeFind(InvadeFindFinish);
			}
		} break;
		case BattleType.AttackRobber:
		{
			// Dirty data goes through GetRobberInfoFinish, ParsingEnemyInfo and NextRobberAlive,
			// which decides whether to show the page; clean data uses the cached list directly.
			if (robberDataDirty)
			{
				NetworkManager.GetRobberInfo(GetRobberInfoFinish);
			}
			else
			{
				if (GameSystem.HasRobberAlive())
				{
					if (!IsVisible)
					{
						SetPageVisible(true);
					}
				}
				else
				{
					// With no live robber: if GameSystem.HasRobber is false the player is offered
					// a jump back to the city, and otherwise nothing is shown.
					if (!GameSystem.HasRobber)
					{
						UISystem.ShowDialog(LocalizationTool.GetText("has_no_robber"),
						                    null,
						                    ConfirmStyle.Yes,
						                    XiaoChanStyle.naughty,
						                    delegate(bool result)
						                    {
							if (UISystem.PopPageStopAt(UISystem.Instance.mainUI))
							{
								UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
							}
						},
						                    null,
						                    LocalizationTool.GetText("jump_to"));
					}
				}
			}
			
		} break;
		case BattleType.RelicExploration:
		{
			// ParsingEnemyInfo runs with the default enterPos of 0 here, so it fills
			// GameSystem.robberDataList and leaves building the pages to NextRobberAlive.
			ParsingEnemyInfo(UISystem.Instance.remainExplorationUI.currentItem.EnemyJson);
			if (GameSystem.HasRobberAlive())
			{
				SetPageVisible(true);
			}
		} break;
		}
	}
	
	/// <summary>
	/// Attack sends no fight request itself. After the AP check it hides this page and hands the
	/// opponent's id, icons and names to battleUI.BattleFieldPrepare, and the request comes later
	/// through CallFight. Without enough AP it offers to buy AP.
	/// </summary>
	public void ButtonAttackOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_battle1_1);
		
		switch (battleType)
		{
		case BattleType.AttackCity :
			break;	
		case BattleType.Invade:
		{
			if (isInvadeButtonValid)
            {
                if (Player.AP >= Constant.AP_COST_OF_INVADE)
                {
                    if (IsVisible)
                    {
                        SetPageVisible(false);
                    }
					
					UISystem.Instance.battleUI.BattleFieldPrepare(PeerUid, Player.HeadIconId, PeerHeadIconId, Player.PlayerName, PeerName);
                }
				else
				{
                    UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap") + "\n" + 
						string.Format(LocalizationTool.GetText("remaining_ap_times_"), 
						              DataManager.GetVipData(Player.Vip).ApBuyPlus - Player.APBuyTimes),
                        null, Player.BuyAPYuanBaoCost(), ConfirmStyle.Yes,
                        ConfirmBuyAPResult);
				}
			}
		} break;
		case BattleType.AttackRobber:
		{
			if (currentRobberItem != null)
            {
                if (Player.AP >= Constant.AP_COST_OF_ROBBER)
                {
                    if (IsVisible)
                    {
                        SetPageVisible(false);
                    }
					
					// Used as the opponent id for BattleFieldPrepare; CallFight replaces it with 0
					// when it sends the robber fight.
					PeerUid = -1;
					
					// This is string joining, not arithmetic: leaderHeroId 105 becomes "2105" and
					// then 2105. Convert.ToInt32 throws OverflowException if the joined digits
					// exceed the int range.
					PeerHeadIconId = Convert.ToInt32(string.Format("2{0}", currentRobberItem.Robber.leaderHeroId));

					UISystem.Instance.battleUI.BattleFieldPrepare(PeerUid, Player.HeadIconId, PeerHeadIconId, Player.PlayerName, currentRobberItem.Robber.name);

                    // Advances the tutorial only when it is waiting on the robber-attack step.
                    if (TutorialManager.CurrentIndex == TutorialManager.Index_AttackRobber)
                    {
                        TutorialManager.NextStep();
                    }
                }
				else
				{
                    UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap"), 
						null, Player.BuyAPYuanBaoCost(), ConfirmStyle.Yes,
                        ConfirmBuyAPResult);
				}
			}
		} break;
		case BattleType.RelicExploration:
		{
			if (currentRobberItem != null)
            {
                if (Player.AP >= Constant.AP_COST_OF_ROBBER)
                {
                    if (IsVisible)
                    {
                        SetPageVisible(false);
                    }
					
					PeerUid = -1;
					PeerHeadIconId = Convert.ToInt32(string.Format("2{0}", currentRobberItem.Robber.leaderHeroId));
					
					UISystem.Instance.battleUI.BattleFieldPrepare(PeerUid, Player.HeadIconId, PeerHeadIconId, Player.PlayerName, currentRobberItem.Robber.name);

                    if (TutorialManager.CurrentIndex == TutorialManager.Index_AttackRobber)
                    {
                        TutorialManager.NextStep();
                    }
                }
				else
				{
                    UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap"), 
						null, Player.BuyAPYuanBaoCost(), ConfirmStyle.Yes,
                        ConfirmBuyAPResult);
				}
			}
		} break;
		}
	}
	
	/// <summary>
	/// Sends the fight request for the current BattleType, and every request reports to
	/// FightCallback. The player's battleSoldiers are used when given, and null falls back to
	/// GameSystem.normalPkSoldiers. Robber and relic modes do nothing without a current robber
	/// page, and AttackCity does nothing.
	/// </summary>
	public void CallFight( Dictionary<SoldierId, int> battleSoldiers )
	{
		switch (battleType)
		{
		case BattleType.Tutorial:
			NetworkManager.TutorialFight(FightCallback);
			break;
		case BattleType.AttackCity :
			break;	
		case BattleType.Invade:
		case BattleType.PreAttackCity:
		{
			BattleManager.iAmAttacker = true;
			if (battleSoldiers != null)
			{
				NetworkManager.InvadeFight(battleSoldiers, FightCallback);
			}
			else
			{
				NetworkManager.InvadeFight(GameSystem.normalPkSoldiers, FightCallback);
			}
		}
			break;
		case BattleType.AttackRobber:
		{
			if (currentRobberItem != null)
			{
				BattleManager.iAmAttacker = true;
				
				PeerUid = 0;
				
				PeerHeadIconId = Convert.ToInt32(string.Format("2{0}", currentRobberItem.Robber.leaderHeroId));
				
				if (battleSoldiers != null)
				{
					NetworkManager.RobberFight(currentRobberItem.Robber.id, battleSoldiers, FightCallback);
				}
				else
				{
					NetworkManager.RobberFight(currentRobberItem.Robber.id, GameSystem.normalPkSoldiers, FightCallback);
				}
			}
		}
			break;
		case BattleType.RelicExploration:
		{
			if (currentRobberItem != null)
			{
				BattleManager.iAmAttacker = true;
				
				PeerUid = 0;
				PeerHeadIconId = Convert.ToInt32(string.Format("2{0}", currentRobberItem.Robber.leaderHeroId));
				if (battleSoldiers != null)
				{
					// Unlike RobberFight, the relic request carries no robber id.
					NetworkManager.RelicRobberFight(battleSoldiers, FightCallback);
				}
				else
				{
					NetworkManager.RelicRobberFight(GameSystem.normalPkSoldiers, FightCallback);
				}
			}
		}
			break;
		}
	}
	
	/// <summary>
	/// Declining does nothing. On confirm, the diamond check comes before the purchase-count check,
	/// and either failure shows a dialog that offers the recharge screen; Player.BuyAP runs only
	/// when both checks pass.
	/// </summary>
	public void ConfirmBuyAPResult(bool confirm)
	{
		
		if (confirm)
		{
			if (Player.BuyAPYuanBaoCost() > GameSystem.Resources[ResourceId.Diamond].ResourceCount)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), 
					null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI,
					null, LocalizationTool.GetText("jump_to"));
				return;
			}
			
			// With ApBuyPlus at 8, purchases are allowed while APBuyTimes is 0 to 7 and refused at
			// 8.
			if (Player.APBuyTimes >= DataManager.GetVipData(Player.Vip).ApBuyPlus)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("no_ap_buy_count"), 
					null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI,
					null, LocalizationTool.GetText("jump_to"));
				return;
			}
			
			Player.BuyAP();
		}
	}
	
	/// <summary>
	/// Only Invade, AttackRobber and RelicExploration close the page. Relic mode also hides the
	/// army group page and shows the exploration page again if it is hidden, while types without a
	/// case, such as PK and PreAttackCity, leave the page open.
	/// </summary>
	public void ButtonCloseOnClick()
	{
		switch (battleType)
		{
		case BattleType.AttackCity :
			break;
		case BattleType.Invade : SetPageVisible(false); break;
		case BattleType.AttackRobber : SetPageVisible(false); break;
		case BattleType.RelicExploration:
			{
				SetPageVisible(false);
				UISystem.Instance.armyGroupUI.SetPageVisible(false);
				UISystem.Instance.remainExplorationUI.ShowTopInfo(true);
				if (!UISystem.Instance.remainExplorationUI.IsVisible)
				{
					UISystem.Instance.remainExplorationUI.SetPageVisible(true);
				}
			} break;
		}
	}
	
	public void ButtonEnemyCityInfoOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		MoveToRewardRegion();
	}
	
	public void ButtonEnemyArmyInfoOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		MoveToArmyRegion();
	}
	
	public void RobberHelpOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_robber"),
		                           LocalizationTool.GetText("help_title_robber"));
	}
	
	public void InvadeHelpOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_invade"),
		                           LocalizationTool.GetText("help_title_invade"));
	}
	
	/// <summary>
	/// The info panel scrolls between two fixed offsets, y -5 for the reward region and y 315 for
	/// the army region, and the button for the other region is the one left visible.
	/// </summary>
	private void MoveToRewardRegion()
	{
		showArmyInfoButton.SetActive(true);
		showRewardInfoButton.SetActive(false);
		SpringPanel.Begin(enemyInfoScrollView.gameObject, new Vector3(0f, -5f, 0), 13f);
	}
	
	private void MoveToArmyRegion()
	{
		showArmyInfoButton.SetActive(false);
		showRewardInfoButton.SetActive(true);
		SpringPanel.Begin(enemyInfoScrollView.gameObject, new Vector3(0f, 315f, 0), 13f);
	}

	
	/// <summary>
	/// Forwards the server reply together with the BattleType in effect when the reply arrives.
	/// </summary>
	public void FightCallback(JsonObject data)
	{
		UISystem.Instance.battleUI.FightCallback(data, battleType);
	}
	
	public void RelicFightCallBack(JsonObject data)
	{
	}
	/// <summary>
	/// On the first successful search it shows the page with the particle burst, then starts
	/// SearchEnd to fill the page after the animation. A failed code only logs, and
	/// isInvadeButtonValid then stays false until the 5-second timeout in CheckDelayTime.
	/// </summary>
	public void InvadeFindFinish(JsonObject invadeData)
	{
		int code = Convert.ToInt32(invadeData["code"]);
		Debug.Log(string.Format("InvadeFindFinish --------------- with code:{0} data:{1}", code, invadeData));
		
		if (NetworkManager.CODE_OK == code)
		{
			if (!IsVisible)
			{
				SetPageVisible(true);
				
				particle.Play();
			}
			StartCoroutine(SearchEnd(invadeData));
		}
	}

	/// <summary>
	/// Picks a random hero entry and returns that hero's data ID; an empty array has no entry to
	/// pick, so callers must pass at least one hero.
	/// </summary>
	public static int NPCRandomHeadIconId(JsonArray heroDatas)
	{
		int randomIndex = GOLib.Tool.RandomTool.Int(0, heroDatas.Count); 
		int heroId = Convert.ToInt32((heroDatas[randomIndex] as JsonObject)["heroid"]);
		HeroData heroData = DataManager.GetHeroData(heroId);
		return heroData.ID;
	}
	
	/// <summary>
	/// Rebuilds the enemy side from invade JSON. It clears the lists, parks every existing row in
	/// the pools, builds a Soldier for each army entry with pos above zero and attaches each hero
	/// to the first soldier with its armyid. It then adds rows for soldiers that still have troops
	/// or heroes and schedules the three-step layout.
	/// </summary>
	public void AddEnemyHeroAndArmys(JsonArray heroDatas, JsonArray armyDatas)
	{
		enemySoldiers.Clear();
		originEnemySoldiers.Clear();
		enemySoldierPos.Clear();
		foreach( ArmySimpleInfoItem item in heroDetailItemList )
		{
			recycledHeroItemQueue.Enqueue(item);
			// Rows are reparented under recycle rather than destroyed, so later calls can reuse
			// them.
			item.transform.parent = recycle;
		}
		foreach( ArmySimpleInfoItem item in soldierDetailItemList )
		{
			recycledSoldierItemQueue.Enqueue(item);
			item.subItemTable.Reposition();
			item.transform.parent = recycle;
		}
		soldierDetailItemList.Clear();
		heroDetailItemList.Clear();
		
		int count = 0;
		bool hasBegin = false;
		foreach (JsonObject pair in armyDatas)
		{
			if (Convert.ToInt32(pair["pos"]) > 0)
			{
				Soldier enemySoldier = null;
				enemySoldier = GameSystem.ConstructSoldier(pair);
				
				enemySoldiers.Add(enemySoldier);
				
				count += enemySoldier.PopulationCount;
				
				enemySoldierPos.Add(Convert.ToInt32(pair["pos"]));
				
				
				// An army entry with a begin key also yields an origin soldier built by
				// ConstructSoldier with true, and one such entry sets hasBegin for the whole list.
				object beginObj;
				if (pair.TryGetValue("begin", out beginObj))
				{
					hasBegin = true;
					
					Soldier originEnemySoldier = null;
					originEnemySoldier = GameSystem.ConstructSoldier(pair, true);
					
					originEnemySoldiers.Add(originEnemySoldier);
				}
			}
		}

		count = 0;
		foreach (JsonObject heroData in heroDatas)
		{
			HeroId heroId = (HeroId)Convert.ToInt32(heroData["heroid"]);
			
			int level = Convert.ToInt32(heroData["herolv"]);
			SoldierId soldierId = (SoldierId)Convert.ToInt32(heroData["armyid"]);
			
			Hero hero = new Hero(heroId, level, true);
			int trainWisdom = 0;
			int trainLeadership = 0;
			int trainForce = 0;
			
			if (heroData.ContainsKey("sWisdom"))
			{
				trainWisdom = Convert.ToInt32(heroData["sWisdom"]);
				hero.TrainWisdom =trainWisdom;
			}
			
			if (heroData.ContainsKey("sLeader"))
			{
				trainLeadership = Convert.ToInt32(heroData["sLeader"]);
				hero.TrainLeadership = trainLeadership;
			}
			
			if (heroData.ContainsKey("sForce"))
			{
				trainForce = Convert.ToInt32(heroData["sForce"]);
				hero.TrainForce = trainForce;
			}
			
			if(heroData.ContainsKey("star"))
			{
				hero.ELevel = Convert.ToInt32(heroData["star"]);
			}
			
			count++;
			// A hero joins the first soldier whose Id matches its armyid, in each of the two
			// lists, and is dropped where none matches; the same Hero object is used in both.
			foreach (Soldier enemySoldier in enemySoldiers)
			{
				if (enemySoldier.Id == soldierId)
				{
					enemySoldier.InvadeSoldierStorage.AddHero(hero);
					break;
				}
			}
			
			foreach (Soldier originEnemySoldier in originEnemySoldiers)
			{
				if (originEnemySoldier.Id == soldierId)
				{
					originEnemySoldier.InvadeSoldierStorage.AddHero(hero);
					break;
				}
			}
		}
		
		// Without begin data, the origin list holds the current Soldier objects themselves, so
		// both lists share their objects.
		if (!hasBegin)
		{
			originEnemySoldiers.Clear();
			originEnemySoldiers.AddRange(enemySoldiers);
		}
		
		foreach (Soldier soldier in enemySoldiers)
		{
			// Soldiers with no troops and no heroes get no row.
			if (soldier.PopulationCount > 0 || soldier.InvadeSoldierStorage.Heros.Count > 0)
			{
				AddSoldierItem(soldier);
			}
		}
		StartCoroutine(RepositionItemPrior1());
	}
	
	/// <summary>
	/// Each step waits one frame, through WaitForSeconds(0), so the previous layout has been
	/// applied first: hero rows, then soldier rows reset to unit scale at the origin, then the
	/// table and its scroll view.
	/// </summary>
	private IEnumerator RepositionItemPrior1()
	{
		yield return new WaitForSeconds(0);
		foreach( ArmySimpleInfoItem item in needRepositionItemPrior1 )
		{
			item.RepositionChild();
		}
		needRepositionItemPrior1.Clear();
		StartCoroutine(RepositionItemPrior2());
	}
	
	private IEnumerator RepositionItemPrior2()
	{
		yield return new WaitForSeconds(0);
		foreach( ArmySimpleInfoItem item in needRepositionItemPrior2 )
		{
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.RepositionChild();
		}
		needRepositionItemPrior2.Clear();
		StartCoroutine(RepositionItemPrior3());
	}
	
	private IEnumerator RepositionItemPrior3()
	{
		yield return new WaitForSeconds(0);
		enemyArmyTable.Reposition();
		// Requires the direct parent of enemyArmyTable to hold the UIScrollView.
		enemyArmyTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}
	
	/// <summary>
	/// Takes a pooled row or creates one under enemyArmyTable, binds the soldier, adds a hero
	/// sub-row for each attached hero and queues the row for the second layout pass.
	/// </summary>
	public void AddSoldierItem(Soldier soldier)
	{
		ArmySimpleInfoItem item = null;
		if (recycledSoldierItemQueue.Count > 0)
		{
			item = recycledSoldierItemQueue.Dequeue();
			item.transform.parent = enemyArmyTable.transform;
		}
		else
		{
			GameObject newObject = NGUITools.AddChild(enemyArmyTable.gameObject, enemyArmyItemPrefab);
			item = newObject.GetComponent<ArmySimpleInfoItem>();
		}
		
		soldierDetailItemList.Add(item);
		
		item.DataObject = soldier;
		foreach( Hero hero in soldier.InvadeSoldierStorage.Heros )
		{
			AddHeroItem(hero, item.subItemTable);
		}
		
		needRepositionItemPrior2.Add(item);
	}
	
	/// <summary>
	/// Returns the row bound to this exact Soldier object to the pool. Removing from the list
	/// inside the foreach does not throw, because the loop breaks right after.
	/// </summary>
	public void RemoveSoldier(Soldier soldier)
	{
		foreach( ArmySimpleInfoItem item in soldierDetailItemList )
		{
			if( item.DataObject == soldier )
			{
				recycledSoldierItemQueue.Enqueue(item);
				item.subItemTable.Reposition();
				soldierDetailItemList.Remove(item);
				item.transform.parent = recycle;
				break;
			}
		}
	}
	
	/// <summary>
	/// Pooled hero rows get their scale and position reset because they come from under recycle,
	/// while new rows are placed by NGUITools.AddChild. The hero id starts the name, so rows sort
	/// by hero id when ordered by name.
	/// </summary>
	public void AddHeroItem(Hero hero, UITable parentObj)
	{
		ArmySimpleInfoItem item = null;
		if (recycledHeroItemQueue.Count > 0)
		{
			item = recycledHeroItemQueue.Dequeue();
			item.transform.parent = parentObj.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
		}
		else
		{
			GameObject newObject = NGUITools.AddChild(parentObj.gameObject, enemyArmySubItemPrefab);
			item = newObject.GetComponent<ArmySimpleInfoItem>();
		}
		
		item.name = string.Format("{0}.HeroDetailItemList", (int)hero.Id);
		
		heroDetailItemList.Add(item);
		item.DataObject = hero;
		needRepositionItemPrior1.Add(item);
	}
	
	/// <summary>
	/// Same pooling pattern as RemoveSoldier, for hero rows matched by reference.
	/// </summary>
	public void RemoveHero(Hero hero)
	{
		foreach( ArmySimpleInfoItem item in heroDetailItemList )
		{
			if( item.DataObject == hero )
			{
				recycledHeroItemQueue.Enqueue(item);
				item.subItemTable.Reposition();
				heroDetailItemList.Remove(item);
				item.transform.parent = recycle;
				break;
			}
		}
	}
	
	public UIGrid robberDetailList;

	/// <summary>
	/// Sets which page, buttons and cost labels show for the BattleType. Invade and PreAttackCity
	/// share the invade page, and the robber and relic modes share the robber page with sweep
	/// enabled; types without a case, such as PK, keep the previous layout.
	/// </summary>
	public void SwitchBattleUI()
	{
		switch (battleType)
		{
		case BattleType.AttackCity:
			invadePage.SetActive(false);
			robberPage.SetActive(false);
			break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
			{
				invadePage.SetActive(true);
				robberPage.SetActive(false);
				buttonSearch.SetActive(true);
				invadeBG.SetActive(true);
				buttonSweep.SetActive(false);
				MoveToRewardRegion();
				RefreshApCostLabel(Constant.AP_COST_OF_INVADE);
			} 
			break;
		case BattleType.AttackRobber:
			{
				invadePage.SetActive(false);
				robberPage.SetActive(true);
				buttonSearch.SetActive(false);
				invadeBG.SetActive(false);
				buttonSweep.SetActive(true);
				RefreshApCostLabel(Constant.AP_COST_OF_ROBBER);
				RefreshSweepCardCostLabel(null);
				// The one-time robber help appears only after the tutorial is done, and it is
				// recorded as shown before it is displayed.
				if( TutorialManager.TutorialFinish && 
				   OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.robber) == false )
				{
					OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.robber, true);
					UISystem.ShowHelpTipOnceDialog(
						LocalizationTool.GetText("once_help_tip_robber"),
						LocalizationTool.GetText("once_help_title_robber"),
						robberHelpTransform);
				}
			} 
			break;
		case BattleType.RelicExploration:
			{
				invadePage.SetActive(false);
				robberPage.SetActive(true);
				buttonSearch.SetActive(false);
				invadeBG.SetActive(false);
				buttonSweep.SetActive(true);
				RefreshApCostLabel(Constant.AP_COST_OF_ROBBER);
				RefreshSweepCardCostLabel(null);
			}
			break;
		}
	}
	
	/// <summary>
	/// The label is white and outlined when affordable, and red and plain when Player.AP is below
	/// the cost; a cost of 6 with 5 AP shows red.
	/// </summary>
	private void RefreshApCostLabel(int cost)
	{
		consumeApLabel.text = cost.ToString();
		if (Player.AP >= cost)
		{
			consumeApLabel.effectStyle = UILabel.Effect.Outline8;
			consumeApLabel.color = Color.white;
		}
		else
		{
			consumeApLabel.effectStyle = UILabel.Effect.None;
			consumeApLabel.color = Color.red;
		}
	}
	
	/// <summary>
	/// Called as the sweep card count-change handler and directly with null. The cost shown is
	/// always one card, and the label turns red when none is left.
	/// </summary>
	private void RefreshSweepCardCostLabel(Resource r)
	{
		consumeSweepCardLabel.text = "1";
		if (GameSystem.Resources[ResourceId.SweepCard].ResourceCount >= 1)
		{
			consumeSweepCardLabel.effectStyle = UILabel.Effect.Outline8;
			consumeSweepCardLabel.color = Color.white;
		}
		else
		{
			consumeSweepCardLabel.effectStyle = UILabel.Effect.None;
			consumeSweepCardLabel.color = Color.red;
		}
	}
	
	/// <summary>
	/// A failed code only logs, so NextRobberAlive doesn't run, and robberDataDirty and
	/// isFirstTimePullRobberData keep their values.
	/// </summary>
	public void GetRobberInfoFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetRobberInfoFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			JsonArray dataInfo = data["info"] as JsonArray;
			ParsingEnemyInfo(dataInfo);
		}
	}

	/// <summary>
	/// Replaces GameSystem.robberDataList with one Robber per entry, reading rewards, soldiers,
	/// heroes, name, force and resources, then calls NextRobberAlive to update the pages. With
	/// enterPos 1 each robber also gets a page straight away; the calls in this class use the
	/// default 0.
	/// </summary>
	public void ParsingEnemyInfo(JsonArray dataInfo, int enterPos = 0)
	{
		GameSystem.robberDataList.Clear();
		foreach( JsonObject robberData in dataInfo  )
		{
			Robber robber = null;
			// Relic entries are read without isBoss, isWin or Quality, so the robber is built as
			// not a boss, not won, with quality 1.
			if( battleType == BattleType.RelicExploration )
			{
				robber = new Robber(false, false);
				robber.quality = 1;
			}
			else
			{
				robber = new Robber(Convert.ToInt32(robberData["isBoss"]) == 1,Convert.ToInt32(robberData["isWin"]) == 1);
				robber.quality = Convert.ToInt32(robberData["Quality"]);
			}
			
			// Entries without robberID get the id 100000, and RemoveRobber matches pages by this
			// id.
			if( robberData.ContainsKey("robberID") )
			{
				GameSystem.robberDataList.Add(robber);
				
				robber.id = Convert.ToInt32(robberData["robberID"]);
			}
			else
			{
				GameSystem.robberDataList.Add(robber);
				
				robber.id = 100000;
			}
			
			if( robberData.ContainsKey("reward") )
			{
				JsonArray rewardDatas = robberData["reward"] as JsonArray;
				int count = 0;
				// The first reward fills slot 1, and every later reward overwrites slot 2, so with
				// three rewards the third ends up in slot 2.
				foreach (JsonObject rewardData in rewardDatas)
				{
					if( count == 0 )
					{
						robber.rewardId1 = (ResourceId)Convert.ToInt32(rewardData["id"]);
						robber.rewardCount1 = Convert.ToInt32(rewardData["num"]);
					}
					else
					{
						robber.rewardId2 = (ResourceId)Convert.ToInt32(rewardData["id"]);
						robber.rewardCount2 = Convert.ToInt32(rewardData["num"]);
					}
					count ++;
				}
			}
			else if( robberData.ContainsKey("rewardBoss") )
			{
				JsonObject rewardData = robberData["rewardBoss"] as JsonObject;
				
				JsonArray types = rewardData["type"] as JsonArray;
				JsonArray ids = rewardData["id"] as JsonArray;
				JsonArray nums = rewardData["num"] as JsonArray;
				
				for (int i = 0; i < types.Count; i++)
				{
					int type = Convert.ToInt32(types[i]);
					int id = Convert.ToInt32(ids[i]);
					int num = Convert.ToInt32(nums[i]);
					
					switch ((ItemType)type)
					{
					case ItemType.AP:
						break;
					case ItemType.Contribution:
						break;
					case ItemType.Prop:
						// The slot follows the array index, not a count of kept rewards: if index
						// 0 is AP or another skipped type, a reward at index 1 goes to slot 2 and
						// slot 1 stays unset.
						if (i == 0)
						{
							robber.rewardId1 = GameSystem.Props[(PropId)id].Resource.Id;
							robber.rewardCount1 = num;
						}
						else
						{
							robber.rewardId2 = (ResourceId)id;
							robber.rewardCount2 = num;
						}
						break;
					case ItemType.Resource:
						if (i == 0)
						{
							robber.rewardId1 = (ResourceId)id;
							robber.rewardCount1 = num;
						}
						else
						{
							robber.rewardId2 = (ResourceId)id;
							robber.rewardCount2 = num;
						}
						break;
					case ItemType.HeroSoul:
						break;
					case ItemType.Soldier:
						break;
					}
				}
			}

			JsonArray heroDatas = robberData["heros"] as JsonArray;
			JsonArray armyDatas = robberData["armys"] as JsonArray;
			JsonArray ressDatas = null;
			
			// Boss entries carry rewardBoss instead of ress, so ress is read only for the others.
			if( !robberData.ContainsKey("rewardBoss") )
			{
				ressDatas = robberData["ress"] as JsonArray;
			}
			
			robber.soldiers.Clear();
			robber.ress.Clear();
			enemySoldierPos.Clear();
			robber.totalSoldierCount = 0;
			// Only entries with pos above zero become soldiers, and totalSoldierCount sums their
			// PopulationCount; their positions go to robber.armyPos.
			foreach (JsonObject pair in armyDatas)
			{
				if (Convert.ToInt32(pair["pos"]) > 0)
				{
					Soldier newSoldier = null;
					newSoldier = GameSystem.ConstructSoldier(pair);
					
					robber.totalSoldierCount += newSoldier.PopulationCount;
					robber.soldiers.Add(newSoldier);
					robber.armyPos.Add(Convert.ToInt32(pair["pos"]));
				}
			}
			
			// originSoldiers receives the same Soldier references, so later changes to the
			// soldiers show in both lists.
			robber.originSoldiers.Clear();
			robber.originSoldiers.AddRange(robber.soldiers);
			
			bool firstTimeSet = false;
			foreach (JsonObject heroData in heroDatas)
			{
				SoldierId soldierId = (SoldierId)Convert.ToInt32(heroData["armyid"]);
				Hero hero = null;
				hero = GameSystem.ConstructHero(heroData);
				
				// With a defuser object, the name and icon come from it for every hero. Otherwise
				// the first hero in heroDatas names the robber, with a boss or robber prefix
				// before the hero name, and supplies leaderHeroId.
				if (robberData.ContainsKey("defuser"))
				{
					JsonObject defuser = robberData["defuser"] as JsonObject;
					robber.name = string.Format("{0}", (defuser["nick"]).ToString());
					robber.leaderHeroId = Convert.ToInt32(defuser["icon"]);
				}
				else if (!firstTimeSet)
				{
					firstTimeSet = true;
					
					if (robber.isBoss)
					{
						robber.name = string.Format("{0}{1}", LocalizationTool.GetText("huang_jin"), hero.NameText);
					}
					else
					{
						robber.name = string.Format("{0}{1}", LocalizationTool.GetText("robber"), hero.NameText);
					}
					robber.leaderHeroId = hero.HeroData.ID;
				}
				
				foreach (Soldier robberSoldier in robber.soldiers)
				{
					if (robberSoldier.Id == soldierId)
					{
						// Each hero attached raises that soldier's HeroMaxCount by one, so two
						// heroes with the same armyid add 2 to the first matching soldier.
						robberSoldier.HeroMaxCount += 1;
						robberSoldier.InvadeSoldierStorage.AddHero(hero);
						break;
					}
				}
			}
			
			// Computed after the heroes are attached to the soldiers.
			robber.totalForce = GameSystem.CalculateArmyFightingForce(robber.soldiers);
			
			if( !robberData.ContainsKey("rewardBoss") )
			{
				foreach (JsonObject resourceData in ressDatas)
				{
					ResourceId resourceId = (ResourceId)Convert.ToInt32(resourceData["rid"]);
					Resource resource = new Resource(resourceId);
					resource.SetCount(Convert.ToInt32(resourceData["num"]));
					robber.ress.Add(resource);
				}
			}
			
			if (enterPos == 1)
			{
				AddRobber(robber);
			}
		}
		
		NextRobberAlive();
	}

	/// <summary>
	/// With a live robber it rebuilds the pages, clears the dirty flag and, after the first fetch,
	/// shows the page when the army group screen is current. With none, after the first fetch and
	/// outside relic mode, it offers a jump to the city. In both cases it raises
	/// Event_RobberCountChanged, ends first-fetch mode and restarts the army-list refresh
	/// countdown.
	/// </summary>
	public void NextRobberAlive()
	{
		if (GameSystem.HasRobberAlive())
		{
			if (!isFirstTimePullRobberData && !IsVisible && UISystem.CurrentPage == UISystem.Instance.armyGroupUI )
			{
				SetPageVisible(true);
			}
			RefreshRobberListInfo();
			robberDataDirty = false;
		}
		else 
		{
			if( !isFirstTimePullRobberData && battleType != BattleType.RelicExploration)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("has_no_robber"), 
					null, ConfirmStyle.Yes, XiaoChanStyle.naughty, delegate(bool result)
				                    {
					if (UISystem.PopPageStopAt(UISystem.Instance.mainUI))
					{
						UISystem.Instance.cityUI.SetPageVisible(true, 0, 0);
					}
				}, null, LocalizationTool.GetText("jump_to"));
			}
		}
		if( Event_RobberCountChanged != null )
		{
			Event_RobberCountChanged();
		}

		isFirstTimePullRobberData = false;
		refreshRobberArmyListCount = 0;
	}
	
	/// <summary>
	/// Rebuilds the pages from robberDataList. Every page goes back to the pool, then the first
	/// undefeated boss takes the first page, which is looked for only when Robber.hasBoss is set,
	/// followed by the other undefeated robbers in list order; ResetRobberPosition then scrolls to
	/// page 0 and makes it current.
	/// </summary>
	public void RefreshRobberListInfo()
	{
		RemoveAllRobberItem();
		
		// 先看有没有Boss
		Robber bossRobber = null;
		if( Robber.hasBoss )
		{
			foreach(Robber robber in GameSystem.robberDataList)
			{
				if( robber.isBoss && robber.defeated == false )
				{
					bossRobber = robber;
					break;
				}
			}
		}
		
		// 先插入Boss
		if( bossRobber != null )
		{
			AddRobber(bossRobber);
		}
		
		// 再插入其他强盗
		foreach(Robber robber in GameSystem.robberDataList)
		{
			if( bossRobber == null || bossRobber != robber )
			{
				if( robber.defeated == false )
				{
					AddRobber(robber);
				}
			}
		}
		robberDetailList.Reposition();
		ResetRobberPosition();
	}
	
	/// <summary>
	/// The boss page is named 000 and the others by id padded to three digits, so id 7 gives 007
	/// and the boss sorts first when ordered by name.
	/// </summary>
	public void AddRobber(Robber robber)
	{
		RobberDetailItem item = null;
		if (recycledRobberItemQueue.Count > 0)
		{
			item = recycledRobberItemQueue.Dequeue();
			item.transform.parent = robberDetailList.transform;
		}
		else
		{
			GameObject newObject = NGUITools.AddChild(robberDetailList.gameObject, robberDetailItemPrefab);
			item = newObject.GetComponent<RobberDetailItem>();
		}
		
		if (robber.isBoss)
		{
			item.name = string.Format("{0:d3}.RobberDetailItem", 0);
		}
		else
		{
			item.name = string.Format("{0:d3}.RobberDetailItem", robber.id);
		}
		item.Robber = robber;
		robberItemList.Add(item);
	}
	
	/// <summary>
	/// Pools the page whose robber has the same id. Removing a boss also clears Robber.hasBoss and
	/// updates the city screen's boss and attack buttons. The list changes inside the foreach,
	/// which does not throw only because of the break right after.
	/// </summary>
	public void RemoveRobber(Robber robber)
	{
		foreach (RobberDetailItem item in robberItemList)
		{
			if (item.Robber.id == robber.id)
			{
				recycledRobberItemQueue.Enqueue(item);
				robberItemList.Remove(item);
				item.transform.parent = recycle;
				
				if (robber.isBoss)
				{
					Robber.hasBoss = false;
					UISystem.Instance.cityUI.RobberBossButtonVisible = false;
					UISystem.Instance.cityUI.AttackRobberButtonVisible = UISystem.Instance.cityUI.RobberCount > 0;
				}
				break;
			}
		}
	}
	
	public void RemoveAllRobberItem()
	{
		foreach (RobberDetailItem item in robberItemList)
		{
			recycledRobberItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}
		robberItemList.Clear();
	}
	
	/// <summary>
	/// Called after a successful robber sweep: it drops the current page, lays out the list again
	/// and makes the new first page current.
	/// </summary>
	public void RemoveDefeatedRobber()
	{
		if (currentRobberItem != null)
		{
			RemoveRobber(currentRobberItem.Robber);
		}
		robberDetailList.Reposition();
		ResetRobberPosition();
	}
	
	/// <summary>
	/// Stops any spring animation and zeroes the horizontal clip offset and position so the view
	/// shows page 0. It then makes page 0 current and shows the right arrow only when there is more
	/// than one page.
	/// </summary>
	public void ResetRobberPosition()
	{
		if (robberDetailScrollView != null && robberDetailScrollView.GetComponent<UIPanel>() != null)
		{
			SpringPanel spring = robberDetailScrollView.GetComponent<SpringPanel>();
			if (spring != null)
			{
				spring.enabled = false;
			}
			Vector3 realignClipOffset = robberDetailScrollView.GetComponent<UIPanel>().clipOffset;
			realignClipOffset.x = 0f;
			robberDetailScrollView.GetComponent<UIPanel>().clipOffset = realignClipOffset;
			
			realignClipOffset = robberDetailScrollView.transform.localPosition;
			realignClipOffset.x = 0f;
			robberDetailScrollView.transform.localPosition = realignClipOffset;
			robberDetailList.Reposition();
		}
		if (robberItemList.Count > 0)
		{
			currentRobberItem = robberItemList[0];
			arrowIndicatorItem.UpdateArrow(false, robberItemList.Count > 1);
		}
		else
		{
			currentRobberItem = null;
			arrowIndicatorItem.UpdateArrow(false, false);
		}
	}
	
	/// <summary>
	/// Requires currentRobberItem; it recomputes the force after that robber's soldiers change and
	/// redraws the page.
	/// </summary>
	public void RefreshRobberItem()
	{
		currentRobberItem.Robber.totalForce = GameSystem.CalculateArmyFightingForce(currentRobberItem.Robber.soldiers);
		currentRobberItem.RefreshRobberDetailInfo();
	}
	
	/// <summary>
	/// A city level change, or a robber met in a random event through MeetRobberInRandomEvent,
	/// marks robbers as present and makes the next robber search fetch again.
	/// </summary>
	private void CityLevelChanged()
	{
		GameSystem.HasRobber = true;
		robberDataDirty = true;
	}
	
	/// <summary>
	/// Keeps the AP cost colour current as AP changes. Relic mode has no case here, so its label
	/// keeps the colour set by SwitchBattleUI.
	/// </summary>
	private void PlayerAPChanged()
	{
		switch (battleType)
		{
		case BattleType.AttackCity :
			break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
			RefreshApCostLabel(Constant.AP_COST_OF_INVADE);
			break;
		case BattleType.AttackRobber:
			RefreshApCostLabel(Constant.AP_COST_OF_ROBBER);
			break;
		}
	}
	
	public void MeetRobberInRandomEvent()
	{
		CityLevelChanged();
	}
	
	/// <summary>
	/// The page index is the clip offset divided by the screen width, rounded: an offset of 1900
	/// with a width of 960 gives page 2.
	/// </summary>
	private void HandleOnDragStarted()
	{
		dragStartPageIndex = Mathf.RoundToInt(robberDetailScrollView.panel.clipOffset.x / Constant.SCREEN_WIDTH);
		dragStartPos = robberDetailScrollView.panel.clipOffset;
	}
	
	/// <summary>
	/// Snaps to a page after a drag. A finger movement over 100 pixels whose panel offset also
	/// moved more than about 3.2 units (squared length above 10) steps one page in the drag
	/// direction, clamped to the list, and smaller movements return to the start page. Only the
	/// long-drag branch changes currentRobberItem, and the arrows hide at either end.
	/// </summary>
	private void HandleOnDragFinished()
	{
		if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 100)
		{
			float dragLength = (robberDetailScrollView.panel.clipOffset - dragStartPos).sqrMagnitude;
			if (dragLength > 10)
			{
				float targetPageIndexF = robberDetailScrollView.panel.clipOffset.x / Constant.SCREEN_WIDTH;
				float delta = targetPageIndexF - dragStartPageIndex;
				// With width 960 and start page 1, an offset of 1100 gives 1.146, a delta of 0.146
				// and page 2, while an offset of 900 gives a delta of -0.06 and page 0.
				if (delta > 0.01f)
				{
					targetPageIndex = dragStartPageIndex + 1;
				}
				else
				{
					targetPageIndex = dragStartPageIndex - 1;
				}
				targetPageIndex = Mathf.Clamp(targetPageIndex, 0, robberItemList.Count - 1);
			}
			else
			{
				targetPageIndex = dragStartPageIndex;
			}
			currentRobberItem = robberItemList[targetPageIndex];
		}
		else
		{
			targetPageIndex = dragStartPageIndex;
		}
		
		// offsetDelta is how far the clip has moved past the target page. In NGUI a scroll view's
		// clipOffset rises as its localPosition falls, so adding the delta to x moves the clip
		// back onto the page boundary.
		float offsetDelta = robberDetailScrollView.panel.clipOffset.x - targetPageIndex * Constant.SCREEN_WIDTH;
		Vector3 realignPosition = robberDetailScrollView.transform.localPosition;
		realignPosition.x = realignPosition.x + offsetDelta;
		SpringPanel.Begin(robberDetailScrollView.gameObject, realignPosition, 10f);
		
		bool leftArrow = true;
		bool rightArrow = true;
		if (targetPageIndex == 0)
		{
			leftArrow = false;
		}
		
		if (targetPageIndex == robberItemList.Count - 1)
		{
			rightArrow = false;
		}
		
		arrowIndicatorItem.UpdateArrow(leftArrow, rightArrow);
	}
	
	private Vector2 dragStartPos;
	private int dragStartPageIndex;
	private int targetPageIndex;
	
	private void SetPageFadeIn()
	{
		invadePanelTween.PlayForward();
		invadeListPanelTween.PlayForward();
	}
	
	private void SetPageFadeOut()
	{
		invadePanelTween.PlayReverse();
		invadeListPanelTween.PlayReverse();
	}
	
	private void InvadeButtonLabelFadeOut()
	{
		searchedTween.PlayForward();
		searchingTween.PlayForward();
	}
	
	private void InvadeButtonLabelFadeIn()
	{
		searchedTween.PlayReverse();
		searchingTween.PlayReverse();
	}
	
	/// <summary>
	/// Locks the search button, fades the page out, plays the search effects and attaches
	/// CheckDelayTime with delayTime at 0. Removing the handler before adding it keeps a single
	/// copy attached.
	/// </summary>
	private void SearchAnimationStart()
	{
		isInvadeButtonValid = false;
		SetPageFadeOut();
		particle.Play();
		searchButtonAnimation.Play();
		InvadeButtonLabelFadeOut();
		magnifierTween.enabled = true;
		magnifierTween.PlayForward();
		
		UpdateFunc -= CheckDelayTime;
		delayTime = 0;
		UpdateFunc += CheckDelayTime;
	}

	/// <summary>
	/// Waits so the search animation lasts at least 2.2 seconds from the click: a reply after 0.5 s
	/// waits 1.7 s more, and one after 3 s waits nothing. It then unlocks the button and fills the
	/// page from invadeData, covering armies, force, reward resources, peer identity, family,
	/// vassal tax, city class and tower and wall bonuses, before fading the page back in.
	/// </summary>
	private IEnumerator SearchEnd(JsonObject invadeData)
	{
		// Stops the timer first, so delayTime stays at the reply time for the wait below.
		UpdateFunc -= CheckDelayTime;
		
		float waitTime = 2.2f - delayTime;
		if (waitTime < 0)
		{
			waitTime = 0;
		}
		yield return new WaitForSeconds(waitTime);
		
		searchButtonAnimation.CrossFade("CircleBackAnimation");
		isInvadeButtonValid = true;
		JsonArray resDatas = invadeData["ress"] as JsonArray;
		JsonObject enemyCityData = invadeData["sub"] as JsonObject;
		JsonArray defHeroDatas = invadeData["heros"] as JsonArray;
		JsonArray defArmyDatas = invadeData["armys"] as JsonArray;
		JsonArray buildingArray = invadeData["buildings"] as JsonArray;
		
		AddEnemyHeroAndArmys(defHeroDatas, defArmyDatas);
		
		int force = GameSystem.CalculateArmyFightingForce(enemySoldiers);
		
		fightingForceLabel.text = force.ToString();
		
		int index = 0;
		// Reward slots fill in order and the extra slots are hidden; the server list must not be
		// longer than rewardResources.
		foreach (JsonObject resData in resDatas)
		{
			ResourceId resId = (ResourceId)Convert.ToInt32(resData["rid"]);
			int number = Convert.ToInt32(resData["num"]);
			
			rewardResources[index].Resource = GameSystem.Resources[resId];
			rewardResources[index].RequiredAmount = number;
			rewardResources[index].gameObject.SetActive(true);
			index++;
		}
		
		while (index < rewardResources.Count)
		{
			rewardResources[index].gameObject.SetActive(false);
			index++;
		}
		
		string subCityName = enemyCityData["subNick"].ToString();
		int subCityLevel = Convert.ToInt32(enemyCityData["subLevel"]);
		int taxLevel = Convert.ToInt32(enemyCityData["taxlv"]);
		long taxTime = Convert.ToInt64(enemyCityData["taxTime"]);
		ResourceId taxResourceId = (ResourceId)Convert.ToInt32(enemyCityData["taxResID"]);
		
		
		JsonObject playerData = invadeData["player"] as JsonObject;
		PeerName = Convert.ToString(playerData["nick"]);
		PeerUid = Convert.ToInt32(playerData["peerUid"]);
		
		// Below PLAYER_UID_START the icon comes from TranslateNPCNameToHeadiconId applied to the
		// name, and otherwise from the headIcon field.
		if (peerUid < Constant.PLAYER_UID_START)
		{
			PeerHeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(PeerName);
		}
		else
		{
			PeerHeadIconId = Convert.ToInt32(playerData["headIcon"]); 
		}
		
		string familyName = string.Empty;
		object familyNameObj = null;
		if( playerData.TryGetValue("teamName", out familyNameObj) )
		{
			familyName = familyNameObj.ToString();
		} 
		
		headIconItem.HeadIconId = PeerHeadIconId;
		
		if (string.IsNullOrEmpty(familyName))
		{
			familyLabel.text = LocalizationTool.GetText("no_family");
		}
		else
		{
			familyLabel.text = string.Format(LocalizationTool.GetText("family_name_"), familyName);
		}
		
		
		RefreshVassalSlider(taxTime, taxLevel, taxResourceId);
		
		CityLevelData citylevelData = DataManager.GetCityLevelData(subCityLevel);
		string subCityClassName = City.GetCityClassText(citylevelData.Class);
		
		
		taxResourceSprite.spriteName = GameSystem.Resources[taxResourceId].SpriteNameText;
		taxResourceSprite.MakePixelPerfect();
		
		enemyNameLabel.text = PeerName;
		
		rewardVassalClassSprite.spriteName = string.Format("icon_city_class_{0}", citylevelData.Class);
		rewardVassalClassSprite.MakePixelPerfect();
		
		rewardVassalNameLabel.text = string.Format("{0}{1}({2})",
		                                           subCityName,
		                                           subCityClassName, 
		                                           City.GetCityLevelNameText(subCityLevel));

		// The tower and wall labels default to 0% and change only when the buildings list contains
		// that building. The effect value is scaled to a percent and rounded by Convert.ToInt32 to
		// the nearest integer, with halves going to even, so 0.125 gives 12.
		int buildingLevel = 0;
		towerValueLabel.text = LocalizationTool.GetText("defender_attack") + "0%";
		wallValueLabel.text = LocalizationTool.GetText("defender_defence") + "0%";
		
		for (int i = 0; i < buildingArray.Count; i++)
		{
			JsonObject buildingData = buildingArray[i] as JsonObject;
			
			switch ((BuildingId)Convert.ToInt32(buildingData["bid"]))
			{
			case BuildingId.Tower:
			{
				buildingLevel = Convert.ToInt32(buildingData["Level"]);
				towerValueLabel.text = LocalizationTool.GetText("defender_attack") + Convert.ToInt32(DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.Tower)).dict[buildingLevel].EffectValue * 100).ToString() + "%";
			}
				break;
			case BuildingId.Wall:
			{
				buildingLevel = Convert.ToInt32(buildingData["Level"]);
				wallValueLabel.text = LocalizationTool.GetText("defender_defence") + Convert.ToInt32(DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.Wall)).dict[buildingLevel].EffectValue *100).ToString() + "%";
			}
				break;
			}
		}
		
		SetPageFadeIn();
		InvadeButtonLabelFadeIn();
		magnifierTween.PlayReverse();
	}
	
	/// <summary>
	/// Runs each frame during a search, and after 5 seconds without a reply it stops the animation
	/// and unlocks the button. NGUI's RealTime.deltaTime is unscaled, so the timeout ignores
	/// Time.timeScale.
	/// </summary>
	private void CheckDelayTime()
	{
		delayTime += RealTime.deltaTime;
		if (delayTime > 5)
		{
			searchButtonAnimation.Stop();
			UpdateFunc -= CheckDelayTime;
			isInvadeButtonValid = true;
		}
	}

	/// <summary>
	/// Builds a throwaway Vassal from the target's tax start, level and resource to get the current
	/// and maximum tax; 300 of 1200 sets the slider to 0.25 and the label to 300/1200.
	/// Convert.ToSingle keeps the division in floating point, so a max of 0 gives infinity or NaN
	/// instead of an exception.
	/// </summary>
	private void RefreshVassalSlider(long taxStartTime, int vassalTaxLevel, ResourceId resourceId)
	{
		Vassal vassal = new Vassal();
		vassal.taxStartTime = taxStartTime;
		vassal.taxLevel = vassalTaxLevel;
		vassal.vassalResourceId = resourceId;
		
		int current = vassal.CurrentTaxCount;
		int max = vassal.MaxResourceCount;
		
		taxSlider.value = Convert.ToSingle(current) / max;
		taxSliderValueLabel.text = current.ToString() + "/" + max.ToString();
	}
}
