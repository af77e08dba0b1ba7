/// <summary>
/// Frees a group of heroes from whatever holds them: a building, an invading soldier, a soldier
/// prepared to attack a city, or the family team. It does so by queueing dispatch tasks on a
/// DispatchTaskChain and reports the outcome through two callbacks. StartSetState clears all state
/// from the previous call and groups the heroes by holder. If any hero is in another state, it
/// stops without queueing anything or calling back. Buildings and invading soldiers each get one
/// task carrying the heroes they keep, all attack-city soldiers share one task, and the family team
/// gets one. When the chain finishes, its list of failed heroes decides which callback fires.
/// </summary>
public class HeroFreeStateSetter
{
	public System.Action Event_SetSuccess;
	public System.Action<System.Collections.Generic.List<Hero>> Event_SetFailed;
	private System.Collections.Generic.List<Hero> mHeroList = new System.Collections.Generic.List<Hero> ();
	/// <summary>
	/// Groups hero ids by the soldier holding them, so that each soldier gets a single task however
	/// many of its heroes are freed.
	/// </summary>
	private System.Collections.Generic.Dictionary<SoldierId, System.Collections.Generic.List<HeroId>> mInvadeSoldierToHeros = new System.Collections.Generic.Dictionary<SoldierId, System.Collections.Generic.List<HeroId>> ();
	private System.Collections.Generic.Dictionary<BuildingId, System.Collections.Generic.List<HeroId>> mBuildingToHeros = new System.Collections.Generic.Dictionary<BuildingId, System.Collections.Generic.List<HeroId>> ();
	/// <summary>
	/// Holds Hero objects rather than ids, and the whole map goes to one shared task.
	/// </summary>
	private System.Collections.Generic.Dictionary<SoldierId, System.Collections.Generic.List<Hero>> mAttackCityPreparedSoldierToHeros = new System.Collections.Generic.Dictionary<SoldierId, System.Collections.Generic.List<Hero>> ();
	private HeroId mFamilyTeamHeroId;
	/// <summary>
	/// Gets a false entry for each hero in a releasable state. Dictionary.Add throws if the same
	/// hero id appears twice in the input list.
	/// </summary>
	private System.Collections.Generic.Dictionary<HeroId, bool> mHeroSuccessStateDict = new System.Collections.Generic.Dictionary<HeroId, bool>();

	private DispatchTaskChain mTaskChain = new DispatchTaskChain ();
	/// <summary>
	/// Callbacks from the previous call are dropped before either early return, so a rejected call
	/// never fires stale callbacks.
	/// </summary>
	public void StartSetState (System.Collections.Generic.List<Hero> pHeroList, System.Action successCallback, System.Action<System.Collections.Generic.List<Hero>> failedCalback = null)
	{
		Event_SetSuccess = null;
		Event_SetFailed = null;
		mHeroList.Clear ();
		mInvadeSoldierToHeros.Clear ();
		mBuildingToHeros.Clear ();
		mAttackCityPreparedSoldierToHeros.Clear ();
		mFamilyTeamHeroId = HeroId.None;
		mHeroSuccessStateDict.Clear ();
		mTaskChain.ClearAndReset ();

		// A null or empty list queues nothing and calls back neither way.
		if (pHeroList == null || pHeroList.Count <= 0)
		{
			return;
		}
		mHeroList.AddRange (pHeroList);
		Event_SetSuccess = successCallback;
		Event_SetFailed = failedCalback;

		bool allHerosReleasable = true;
		
		for (int heroIndex = 0; heroIndex < mHeroList.Count; heroIndex++)
		{
			switch (mHeroList[heroIndex].State)
			{	
				case HeroState.InBuilding:
				{
					var buildingId = (BuildingId)(mHeroList[heroIndex].IHeroStorage.Id);
					var heroId = mHeroList[heroIndex].Id;
					mHeroSuccessStateDict.Add (heroId, false);
					if (mBuildingToHeros.ContainsKey (buildingId))
					{
						mBuildingToHeros[buildingId].Add (heroId);
					}
					else
					{
						mBuildingToHeros.Add (buildingId, new System.Collections.Generic.List<HeroId>());
						mBuildingToHeros[buildingId].Add (heroId);
					}
					break;
				}
				case HeroState.InArmy:
				{
					var soldierId = (SoldierId)(mHeroList[heroIndex].IHeroStorage.Id);
					var heroId = mHeroList[heroIndex].Id;
					mHeroSuccessStateDict.Add (heroId, false);
					if (mInvadeSoldierToHeros.ContainsKey (soldierId))
					{
						mInvadeSoldierToHeros[soldierId].Add (heroId);
					}
					else
					{
						mInvadeSoldierToHeros.Add (soldierId, new System.Collections.Generic.List<HeroId>());
						mInvadeSoldierToHeros[soldierId].Add (heroId);
					}
					break;
				}
				case HeroState.AttackCityPrepared:
				{
					var soldierId = (SoldierId)(mHeroList[heroIndex].IHeroStorage.Id);
					var heroId = mHeroList[heroIndex].Id;
					mHeroSuccessStateDict.Add (heroId, false);
					if (mAttackCityPreparedSoldierToHeros.ContainsKey (soldierId))
					{
						mAttackCityPreparedSoldierToHeros[soldierId].Add (mHeroList[heroIndex]);
					}
					else
					{
						mAttackCityPreparedSoldierToHeros.Add (soldierId, new System.Collections.Generic.List<Hero>());
						mAttackCityPreparedSoldierToHeros[soldierId].Add (mHeroList[heroIndex]);
					}
					break;
				}
				case HeroState.FamilyTeamIdle:
				{
					mHeroSuccessStateDict.Add (mHeroList[heroIndex].Id, false);
					mFamilyTeamHeroId = mHeroList[heroIndex].Id;
					break;
				}
				default:
				{
					allHerosReleasable = false;
					break;
				}
			}
		}
		// A single hero in another state cancels the whole request, although the groupings built
		// so far stay until the next call.
		if (!allHerosReleasable)
		{
			return;
		}

		// Tasks are added in this order: invading soldiers, buildings, attack-city soldiers, then
		// the family team.
		if (mInvadeSoldierToHeros.Count > 0)
		{
			SetHeroInInvadeSoldierFree ();
		}


		if (mBuildingToHeros.Count > 0)
		{
			SetHeroInBuildingFree ();
		}

		if (mAttackCityPreparedSoldierToHeros.Count > 0)
		{
			SetHeroInAttackCitySoldierFree ();
		}

		if (mFamilyTeamHeroId != HeroId.None)
		{   
			SetHeroInFamilyTeamFree();
		}

		// Once the chain finishes, heroes that could not be freed are reported as a failure, else
		// success.
		mTaskChain.Run ((failedHeroList)=>{
			if (failedHeroList.Count > 0)
			{
				if (Event_SetFailed != null)
				{
					Event_SetFailed (failedHeroList);
				}
			}
			else if (Event_SetSuccess != null)
			{
				Event_SetSuccess ();
			}
		});
	}

	private void SetHeroInInvadeSoldierFree ()
	{
		// Each task gets the soldier's current heroes minus the ones being freed. For example, a
		// soldier holding A, B and C with B being freed gets a task with [A, C]. A hero missing
		// from the soldier's list is simply not removed.
		var soldierToHeroIdsEnum = mInvadeSoldierToHeros.GetEnumerator ();
		while (soldierToHeroIdsEnum.MoveNext ())
		{			
			var soldierId = soldierToHeroIdsEnum.Current.Key;
			System.Collections.Generic.List<Hero> heroList = new System.Collections.Generic.List<Hero> ();
			// A null hero list on the soldier leaves an empty remainder.
			if (GameSystem.Soldiers[soldierId].InvadeSoldierStorage.Heros != null)
			{
				heroList.AddRange (GameSystem.Soldiers[soldierId].InvadeSoldierStorage.Heros);
			}
			for (int i = 0; i < soldierToHeroIdsEnum.Current.Value.Count; i++)
			{
				heroList.Remove (GameSystem.Heros[soldierToHeroIdsEnum.Current.Value[i]]);
			}
			mTaskChain.AddDispatchTask (new SingleInvadeSoldierDispatchTask (soldierId, heroList));
		}
	}

	private void SetHeroInBuildingFree ()
	{
		var buildingToHerosEnum = mBuildingToHeros.GetEnumerator();
		while(buildingToHerosEnum.MoveNext()) {			
			var buildingId = buildingToHerosEnum.Current.Key;
			System.Collections.Generic.List<Hero> heroList = new System.Collections.Generic.List<Hero>();
			// Works the same way as the soldier case: the building's task carries the heroes it
			// keeps.
			if(GameSystem.Buildings[buildingId].Heros != null) {
				heroList.AddRange(GameSystem.Buildings[buildingId].Heros);
			}
			for(int i = 0; i < buildingToHerosEnum.Current.Value.Count; i++)
			{
				heroList.Remove(GameSystem.Heros[buildingToHerosEnum.Current.Value[i]]);
			}
			mTaskChain.AddDispatchTask( new SingleBuildingDisptachTask(buildingId, heroList));
		}
	}

	private void SetHeroInFamilyTeamFree() {
		System.Collections.Generic.List<Hero> heroList = new System.Collections.Generic.List<Hero>();
		// Passes an empty list, so no hero stays in the family team after this task.
		mTaskChain.AddDispatchTask(new SingleFamilyTeamDispatchTask(heroList));
	}

	private void SetHeroInAttackCitySoldierFree ()
	{
		mTaskChain.AddDispatchTask (new SingleAttackCitySoldierDispatchTask (mAttackCityPreparedSoldierToHeros));
	}

	private void OnHeroStateChanged (Hero whichHero)
	{
		whichHero.Event_StateChanged -= OnHeroStateChanged;
		if (whichHero.State == HeroState.Free)
		{
			mHeroSuccessStateDict.Remove (whichHero.Id);
			if (mHeroSuccessStateDict.Count <= 0)
			{
				if (Event_SetSuccess != null)
				{
					Event_SetSuccess ();
				}
			}
		}
	}

	private void OnHeroDispatchFailed(System.Collections.Generic.List<Hero> failedHeroList) {
		if (failedHeroList != null) {
			for (int i = 0; i < failedHeroList.Count; i++) {
				failedHeroList[i].Event_StateChanged -= OnHeroStateChanged;
			}
		}
	}
}
