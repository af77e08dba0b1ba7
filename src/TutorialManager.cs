/*
 * Tracks tutorial progress as one integer step index held by a lazily created singleton.
 * LoadServerData turns the server's saved string into a starting index, moving steps that cannot
 * be resumed mid-way. NextStep and PreviousStep move the index and upload the new string through
 * NetworkManager, and a CODE_OK reply clears the uploading flag. Every index change goes through
 * CurrentIndex, which raises the before and after events, and button unlocks and completion are
 * read off thresholds on that index.
 */
using System;
using SLGSanGuo.DataClass;
using SimpleJson;
using UnityEngine;

public class TutorialManager
{
	private static TutorialManager instance = null;
	
	// Index of every steps
	public static int Index_WelcomePlayer = 1;
	/// <summary>
	/// The numbers skip some values, such as 7, 14, 15 and 27; the range checks in LoadServerData
	/// and the threshold getters depend on these values rising in tutorial order.
	/// </summary>
	public static int Index_PlayerFirstDlg = 2;
	public static int Index_GotoBuilding = 3;
	public static int Index_StartBuildFarm = 4;
	public static int Index_SpeedUpBuildFarm = 5;
	public static int Index_GotoMyCity = 6;
	public static int Index_EnterName = 8;
	public static int Index_UpgradeCity = 9;
	public static int Index_ViewCityLevelUp = 10;
	public static int Index_CloseCityLevelUp = 11;
	public static int Index_EnemyArrive = 12;
	public static int Index_EnterBattle = 13;
	public static int Index_CaoCaoCome = 16;
	public static int Index_LiuBeiCome = 17;
	public static int Index_SunJianCome = 18;
	public static int Index_PickLiuBei = 19;
	public static int Index_PickSunJian = 20;
	public static int Index_PickCaocao = 21;
	public static int Index_StartFightVSZhangJiao = 22;
	public static int Index_EndBattle = 23;
	public static int Index_CloseBattleResult = 24;
	public static int Index_GoBackToCityAfterBattle = 25;
	public static int Index_ZhangJiaoEscape = 26;
	public static int Index_LiuBeiEncourage = 28;
	public static int Index_GotoBuildingAgain = 30;
	public static int Index_StartBuildMill = 31;
	public static int Index_SpeedUpBuildMill = 32;
	public static int Index_StartBuildWoodField = 33;
	public static int Index_SpeedUpBuildWoodField = 34;
	public static int Index_StartBuildRockField = 35;
	public static int Index_SpeedUpBuildRockField = 36;
	public static int Index_GotoPopulation = 37;
	public static int Index_DispatchFarmer = 38;
	public static int Index_DispatchMiller = 39;
	public static int Index_DispatchWooder = 40;
	public static int Index_DispatchRocker = 41;
	public static int Index_SaveDispatchWorker = 42;
	public static int Index_IntroStoreHouse = 44;
	public static int Index_GotoMyCityAgain = 45;
	public static int Index_UpgradeCityAgain = 46;
	public static int Index_ConfirmUpgradeCityAgain = 47;
	public static int Index_ViewCityLevelUpAgain = 48;
	public static int Index_CloseCityLevelUpAgain = 49;
	public static int Index_RobberAppear = 50;
	public static int Index_RandomEvent = 52;
	public static int Index_ViewTigerMachineRoll = 53;
	public static int Index_CloseRandomEvent = 54;
	public static int Index_RandomEventAgain = 56;
	public static int Index_ViewTigerMachineRollAgain = 57;
	public static int Index_CloseRandomEventAgain = 58;
	public static int Index_GotoHero = 59;
	public static int Index_GotoHeroDetail = 60;
	public static int Index_IntroSkill = 61;
	public static int Index_UpgradeHero = 63;
	public static int Index_GotoWorkshop = 64;
	public static int Index_ProduceBrick = 65;
	public static int Index_SaveProduceEquipe = 66;
	public static int Index_GotoArmy = 67;
	public static int Index_GotoZhuanJia = 68;
	public static int Index_AddZhuanJia = 69;
	public static int Index_SaveAddSoldier = 70;
	public static int Index_EnterChooseHero = 71;
	public static int Index_ChooseHero = 72;
	public static int Index_SaveChoosedHero = 73;
	public static int Index_QuitArmyInfo = 74;
	public static int Index_EnterAttackRobber = 75;
	public static int Index_AttackRobber = 76;
	public static int Index_PickArmy1 = 77;
	public static int Index_StartFightVSRobber = 78;
	public static int Index_EndBattleAgain = 79;
	public static int Index_CloseBattleResultAgain = 80;
	public static int Index_GoBackToCityAfterBattleAgain = 81;
	public static int Index_GotoTask = 83;
	public static int Index_TutorialFinish = 84;

	/// <summary>
	/// Written into every upload; a saved string whose version is lower than this is loaded as a
	/// finished tutorial.
	/// </summary>
	private static int Tutorial_Version = 2;
	
	public static TutorialManager Instance
	{
	  get 
	  {
	    if (instance == null) 
	    {
	      instance = new TutorialManager();
	    }
	    return instance;    
	  }
	}
	
	public Action Event_BeforeIndexChange;
	public Action Event_AfterIndexChange;
	public Action Event_UploadingFinish;
	
	/// <summary>
	/// Stays -1 until LoadServerData assigns a value.
	/// </summary>
	int currentIndex = -1;
	public static int CurrentIndex 
	{
		get{return Instance.currentIndex;}
		// Every assignment, including the ++ and -- in the step methods, raises
		// Event_BeforeIndexChange then Event_AfterIndexChange, even when the value is unchanged.
		set
		{
			if(Instance.Event_BeforeIndexChange != null) Instance.Event_BeforeIndexChange();
			Instance.currentIndex = value;
			Debug.Log("Tutorial Index Change : " + value);
			if(Instance.Event_AfterIndexChange != null) Instance.Event_AfterIndexChange();
		}
	}
	
	public static bool TutorialFinish{get{return CurrentIndex >= Index_TutorialFinish;}}
	/// <summary>
	/// Index_GotoTask - 1 is 82, so all buttons unlock one step before Index_GotoTask and two
	/// before the finish at 84.
	/// </summary>
	public static bool UnlockAllButton{get{return CurrentIndex >= Index_GotoTask-1;}}
	
	/// <summary>
	/// Thresholds are tested from highest to lowest and the first match wins; for example index 40
	/// fails 67, 64 and 59 but passes 37, giving {0,2,3}, and anything below 3 gives an empty
	/// array.
	/// </summary>
	public static int[] GetUnlockHomeButtonIndex()
	{
		if(CurrentIndex >= Index_GotoArmy) return new int[]{0,1,2,3,4,5};
		else if(CurrentIndex >= Index_GotoWorkshop) return new int[]{0,1,2,3,4};
		else if(CurrentIndex >= Index_GotoHero) return new int[]{0,1,2,3};
		else if(CurrentIndex >= Index_GotoPopulation) return new int[]{0,2,3};
		else if(CurrentIndex >= Index_GotoMyCity) return new int[]{0,2};
		else if(CurrentIndex >= Index_GotoBuilding) return new int[]{2};
		return new int[0];
	}
	
	bool isUploading = false;
	/// <summary>
	/// Reads the instance field rather than Instance, so the singleton must already exist.
	/// </summary>
	public static bool IsUploading {get{return instance.isUploading;}}

	public static void LoadServerData(JsonObject data)
	{
		// content is expected as "index;version;..." as built by GetTutorialDataString; an empty
		// string starts the tutorial at 0.
		string content = data["content"].ToString();
		if(string.IsNullOrEmpty(content))
		{
			CurrentIndex = 0;
			return;
		}
		else
		{
			string[] groups = data["content"].ToString().Split(';');
			// A content with no ';' or a non-numeric field throws here rather than setting the
			// index.
			int index = Convert.ToInt32(groups[0]);
			int version = Convert.ToInt32(groups[1]);
			
			if(version < Tutorial_Version)
			{
				index = Index_TutorialFinish;
			}
			else
			{
				// The branches below map a saved step onto one that can be replayed, and the first
				// matching branch wins. 73 or 47 go back one, and 6, 45 and 74 go forward one. A
				// step inside a multi-step sequence falls back to its start, so 40 becomes 38 and
				// 27 becomes 26. A step inside a result or popup sequence jumps past it, so 24
				// becomes 26 and 53 becomes 55.
				if(index == Index_SaveChoosedHero || index == Index_ConfirmUpgradeCityAgain)
				{
					index--;
				}
				else if(index == Index_GotoMyCity || 
						index == Index_GotoMyCityAgain||
						index == Index_QuitArmyInfo ||
						(index == Index_SpeedUpBuildFarm && GameSystem.Buildings[BuildingId.Field].BuildState == BuildState.Built ||
						(index == Index_SpeedUpBuildMill && GameSystem.Buildings[BuildingId.Mill].BuildState == BuildState.Built) ||
						(index == Index_SpeedUpBuildWoodField && GameSystem.Buildings[BuildingId.WoodField].BuildState == BuildState.Built) ||
						(index == Index_SpeedUpBuildRockField && GameSystem.Buildings[BuildingId.RockField].BuildState == BuildState.Built)))
				{
					index++;
				}
				else if(index > Index_ZhangJiaoEscape && index <= Index_LiuBeiEncourage)
				{
					index = Index_ZhangJiaoEscape;
				}
				else if(index > Index_DispatchFarmer && index <= Index_SaveDispatchWorker)
				{
					index = Index_DispatchFarmer;
				}
				else if(index > Index_ProduceBrick && index <= Index_SaveProduceEquipe)
				{
					index = Index_ProduceBrick;
				}
				else if(index > Index_AddZhuanJia && index <= Index_SaveAddSoldier)
				{
					index = Index_AddZhuanJia;
				}
				else if(index > Index_AttackRobber && index <= Index_StartFightVSRobber)
				{
					index = Index_AttackRobber;
				}
				else if(index > Index_EnterBattle && index <= Index_StartFightVSZhangJiao)
				{
					index = Index_EnterBattle;
				}
				else if(index >= Index_EndBattle && index <= Index_GoBackToCityAfterBattle)
				{
					index = Index_GoBackToCityAfterBattle + 1;
				}
				else if(index >= Index_EndBattleAgain && index <= Index_GoBackToCityAfterBattleAgain)
				{
					index = Index_GoBackToCityAfterBattleAgain + 1;
				}
				else if(index == Index_ViewCityLevelUp || index == Index_CloseCityLevelUp)
				{
					index = Index_CloseCityLevelUp + 1;
				}
				else if(index == Index_ViewCityLevelUpAgain || index == Index_CloseCityLevelUpAgain)
				{
					index = Index_CloseCityLevelUpAgain + 1;
				}
				else if(index == Index_ViewTigerMachineRoll || index == Index_CloseRandomEvent)
				{
					index = Index_CloseRandomEvent + 1;
				}
				else if(index == Index_ViewTigerMachineRollAgain || index == Index_CloseRandomEventAgain)
				{
					index = Index_CloseRandomEventAgain + 1;
				}
			}
			
			CurrentIndex = index;
			Debug.Log("Tutorial Index Init : " + index);
		}
	}
		
    public static void CheckTutorial()
    {
		// Starts the tutorial UI only while the index is below the number of tutorial data
		// entries.
		if(CurrentIndex < DataManager.GetTutorialDatas().list.Count)
		{
			UISystem.Instance.tutorialUI.StartTutorial();
		}
    }
	
	/// <summary>
	/// Unlike NextStep this does not set isUploading, though the same reply handler runs.
	/// </summary>
	public static void PreviousStep()
	{
		CurrentIndex --;
		NetworkManager.UpdateTurtorialData(GetTutorialDataString(), UpdateTutorialDataFinish);
	}
	
	/// <summary>
	/// Set when NextStep reaches Index_GotoBuilding; while set, NextStep returns without doing
	/// anything at that step until UnlockGoToBuilding clears it.
	/// </summary>
	bool mGoToBuildingLock = false;
    public static void NextStep()
    {
		if(instance.mGoToBuildingLock && TutorialManager.CurrentIndex == Index_GotoBuilding) return;
		
		// Stays true until UpdateTutorialDataFinish sees CODE_OK; any other reply leaves it set.
		Instance.isUploading = true;
		CurrentIndex ++;
		
		if(CurrentIndex == Index_GotoBuilding)
		{
			instance.mGoToBuildingLock = true;
		}
		
		NetworkManager.UpdateTurtorialData(GetTutorialDataString(), UpdateTutorialDataFinish);
		if(Instance.currentIndex == Index_PlayerFirstDlg)
		{
			NetworkManager.Instance.ActiveGame (5);
		}
		// TutorialFinish is a threshold test, so this block also runs on any later NextStep call
		// past the finish.
		if(TutorialFinish)
		{
			NetworkManager.Instance.ActiveGame (6);
			AndroidInterfaces.CallLormeVelCompleleTutorial();
		}
    }
	
	/// <summary>
	/// For example "38;2;0"; LoadServerData reads only the first two fields.
	/// </summary>
	static string GetTutorialDataString()
	{
		return CurrentIndex+";"+Tutorial_Version+";"+"0";
	}
	
    private static void UpdateTutorialDataFinish(JsonObject data)
	{
		Debug.Log("UpdateTutorialDataFinish --------------- "+data.ToString());
		int code = Convert.ToInt32(data["code"]);
		if(NetworkManager.CODE_OK == code)
		{
			Instance.isUploading = false;
			if(instance.Event_UploadingFinish!=null)instance.Event_UploadingFinish();
		}
	}
	
	public static void UnlockGoToBuilding()
	{
		instance.mGoToBuildingLock = false;
	}
}
