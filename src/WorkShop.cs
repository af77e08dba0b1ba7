/*
 * Produces equipment locally from the player's resources and keeps the pending changes until the
 * server confirms them. ProduceEquip applies resource changes at once and records them in
 * newEquips and newEquipConsumes. UploadNewEquipToServer sends the produced counts, and
 * HandleMakeEquipmentFinish either overwrites local counts with the server's and clears the
 * records, or rolls them back through CancelProduceEquip.
 */
using System;
using System.Collections.Generic;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;
using SimpleJson;

public class WorkShop
{
	private static WorkShop instance = null;
	public static WorkShop Instance{ 
		get {
			if (instance == null) {
				instance = new WorkShop();
			}
			return instance;
		}
	}

	public Action<ResourceId> Event_EquipCountChanged;
	
	/// <summary>
	/// Net produced counts per equipment, held as positives; newEquipConsumes holds net consumed
	/// amounts as negatives. Entries that sum to zero are removed.
	/// </summary>
	public Dictionary<ResourceId,int> newEquips = new Dictionary<ResourceId, int>();
	public Dictionary<ResourceId,int> newEquipConsumes = new Dictionary<ResourceId, int>();
	
	/// <summary>
	/// Scratch map reused by CancelProduceEquip to merge both records into one net change per
	/// resource.
	/// </summary>
	Dictionary<ResourceId, int> mFinalChangedDict = new Dictionary<ResourceId, int>();
	
	#region Event Register
	
	/// <summary>
	/// Each call adds one more subscription to the re-enter event.
	/// </summary>
	public void InitEventRegister()
	{
		GameSystem.Instance.Event_ReenterGame_Finished += ClearChangeAfterReenterGameFinish;
	}
	#endregion
	
	#region ProduceEquip & Upload
	
	/// <summary>
	/// Negates both records and applies them. For example, producing 3 of E at 2 X each leaves
	/// {E:3} and {X:-6}, so this applies -3 to E and +6 to X, merged when a resource appears in
	/// both.
	/// </summary>
	public void CancelProduceEquip()
	{
		mFinalChangedDict.Clear();
		
		foreach(KeyValuePair<ResourceId, int> p in newEquips)
		{
			if(mFinalChangedDict.ContainsKey(p.Key))
			{
				mFinalChangedDict[p.Key] -= p.Value;
			}
			else
			{
				mFinalChangedDict.Add(p.Key, -p.Value);
			}
		}
		
		foreach(KeyValuePair<ResourceId, int> p in newEquipConsumes)
		{
			if(mFinalChangedDict.ContainsKey(p.Key))
			{
				mFinalChangedDict[p.Key] -= p.Value;
			}
			else
			{
				mFinalChangedDict.Add(p.Key, -p.Value);
			}
		}
		
		foreach(KeyValuePair<ResourceId, int> p in mFinalChangedDict)
		{
			GameSystem.ChangeResourceCount(p.Key, p.Value);
		}
		
		newEquips.Clear();
		newEquipConsumes.Clear();
	}
	
	/// <summary>
	/// Re-applies pending deltas only to the listed resources, whose local counts were just
	/// replaced by a sync, so unconfirmed production stays counted.
	/// </summary>
	public void ResumeChangeAfterResourceSync(List<ResourceId> syncedResourceIdList)
	{
		foreach(KeyValuePair<ResourceId,int> p in newEquips)
		{
			if(syncedResourceIdList.Contains(p.Key)) GameSystem.ChangeResourceCount(p.Key, p.Value);
		}
		
		foreach(KeyValuePair<ResourceId,int> p in newEquipConsumes)
		{
			if(syncedResourceIdList.Contains(p.Key)) GameSystem.ChangeResourceCount(p.Key, p.Value);
		}
	}
	
    /// <summary>
    /// The cap is the smallest owned/needed ratio over the consumed resources. Owning 9 and 10 of
    /// two resources needed 2 and 3 apiece gives min(4,3)=3, so a request for 5 makes 3. A ratio of
    /// 0 returns 0 and reports that resource, while a request of 0 or less returns 0 with
    /// notEnoughResource null.
    /// </summary>
    public int ProduceEquip(ResourceId equipId, int equipCount, out Resource notEnoughResource)
    {
		int maxEquipCount = int.MaxValue;

		foreach(Pair<int,int> consumeResource in GameSystem.resourceDatas.dict[(int)equipId].ConsumeResourceList)
		{
			int playerOwned = GameSystem.GetResourceCount((ResourceId)consumeResource.d1);
			int consumeableCount = playerOwned / consumeResource.d2;
			if(consumeableCount == 0)
			{
				notEnoughResource = GameSystem.Resources[(ResourceId)consumeResource.d1];
				return 0;
			}
			if(consumeableCount < maxEquipCount) maxEquipCount = consumeableCount;
		}	
		notEnoughResource = null;
		
		int lastEquipCount = 0;
		if(maxEquipCount < equipCount) 
		{
			lastEquipCount = maxEquipCount;
		}
		else
		{
			lastEquipCount = equipCount;
		}
		
		if(lastEquipCount > 0)
		{
			foreach(Pair<int,int> consumeResource in GameSystem.resourceDatas.dict[(int)equipId].ConsumeResourceList)
			{
				GameSystem.ChangeResourceCount((ResourceId)consumeResource.d1, 0 - consumeResource.d2 * lastEquipCount);
				RecordNewEquipConsumes((ResourceId)consumeResource.d1, 0 - consumeResource.d2 * lastEquipCount);
			}
			
			GameSystem.ChangeResourceCount(equipId, lastEquipCount);
			RecordNewEquip(equipId, lastEquipCount);
			return lastEquipCount;
		}	
		return 0;
    }
	
	public void RecordNewEquip(ResourceId _id, int increaseCount){
		if(newEquips.ContainsKey(_id))
		{
			newEquips[_id] += increaseCount;
		}
		else
		{
			newEquips.Add(_id, increaseCount);
		}
		
		// Removing zero entries keeps Count at the number of equipment with real pending changes,
		// which UploadNewEquipToServer checks.
		if(newEquips[_id] == 0)
		{
			newEquips.Remove(_id);
		}
		
		if(Event_EquipCountChanged!=null)
		{
			Event_EquipCountChanged(_id);
		}
	}
	
	public void RecordNewEquipConsumes(ResourceId _id, int increaseCount){
		if(newEquipConsumes.ContainsKey(_id))
		{
			newEquipConsumes[_id] += increaseCount;
		}
		else
		{
			newEquipConsumes.Add(_id, increaseCount);
		}
		
		if(newEquipConsumes[_id] == 0)
		{
			newEquipConsumes.Remove(_id);
		}
	}
	
	public void UploadNewEquipToServer()
	{
		if(newEquips.Count <= 0) return;
		
		NetworkManager.MakeEquipment(newEquips, HandleMakeEquipmentFinish);
	}
	
	public void HandleMakeEquipmentFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		UnityEngine.Debug.Log("WorkShop::HandleMakeEquipmentFinish --------------- with code:" + code + " data:"+ data);
		// Only CODE_OK and CODE_FAILED are handled; any other code leaves the pending records and
		// local counts as they are.
		if(NetworkManager.CODE_OK == code)
		{
			JsonObject newResources = data["newResources"] as JsonObject;
			foreach (KeyValuePair<string, object> p in newResources) 
			{
				ResourceId _id = (ResourceId)Convert.ToInt32(p.Key);
				int _count = Convert.ToInt32(p.Value);
				GameSystem.SetResourceCount(_id, _count);
			}
			
			JsonArray EquipmentInfoArray = data["equipments"] as JsonArray;
            foreach (JsonObject equipmentInfo in EquipmentInfoArray)
			{
				ResourceId _resourceId = (ResourceId)Convert.ToInt32(equipmentInfo["eid"]);
				// The shown change is the locally recorded count, read before ClearChange empties
				// newEquips; the server total then replaces the local one.
				UISystem.DisplayResourceChanged(GameSystem.Resources[_resourceId], newEquips[_resourceId]);
				
				int _totalCount = Convert.ToInt32(equipmentInfo["num"]);
				GameSystem.SetResourceCount(_resourceId, _totalCount);
			}
			
			ClearChange();
			if(TutorialManager.CurrentIndex == TutorialManager.Index_SaveProduceEquipe)
			{
				TutorialManager.NextStep();
			}
		}
		else if(NetworkManager.CODE_FAILED == code)
		{
			// A failed save rolls back local resources, resets the workshop UI and hides the save
			// bar before reconnecting.
			CancelProduceEquip();
			UISystem.Instance.workshopUI.ResetEquipments();
			UISystem.CloseSaveDialog();
			NetworkManager.Instance.TryReconnect();
		}
	}
	
	#endregion
	
	void ClearChange()
	{
		UISystem.CloseSaveDialog();
		newEquips.Clear();
		newEquipConsumes.Clear();
	}
	
	/// <summary>
	/// Drops the pending records without the rollback CancelProduceEquip performs.
	/// </summary>
	void ClearChangeAfterReenterGameFinish()
	{
		UISystem.Instance.saveDialog.Show(false);
		ClearChange();
	}
}
