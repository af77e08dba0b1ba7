/*
 * Holds one vassal's state as filled from server data and derives its uncollected tax from elapsed
 * time. Killing its robbers goes through NetworkManager; on a CODE_OK reply the robber count is
 * reset locally and Event_Robber_Killed is raised.
 */
using System;
using SLGSanGuo.DataClass;
using SimpleJson;

public class Vassal
{
	public Action Event_Robber_Killed;
	
	public int playerId;
	public string playerName;
	public int headIcon;
	public int currrentLevel;
	public int tBid;
	public long taxStartTime;
	public ResourceId vassalResourceId;
	public int taxLevel;
	public int robberCount;
	public int lastTaxCount;
	public PlayerInfo playerInfo;
	
	private int taxDuration;
	
	public int CurrentTaxCount
	{
		get
		{
			//while the player didnt come and visit to collect the tax the current tax count will be calculated with the time
			taxDuration = Convert.ToInt32(GameSystem.GetCurrentServerTime () - Convert.ToDouble((taxStartTime/1000)));
			// taxStartTime is divided by 1000 to match the units of GetCurrentServerTime, and only
			// whole minutes count: a per-minute rate of 5 over 150 elapsed units gives 5 * 2 = 10,
			// then capped at MaxResourceCount.
			int _currentTaxCount = (DataManager.GetVassalData(taxLevel).ResourceIdToCount[Convert.ToInt32(vassalResourceId)] + DataManager.GetVipData(Player.Vip).SubTaxSpeedPlus)
				* (taxDuration / 60);
			int _maxCount = MaxResourceCount;
			return _currentTaxCount <= _maxCount ? _currentTaxCount : _maxCount;
		}
	}
	
	public int MaxResourceCount
	{
		get
		{
			return DataManager.GetVassalData(taxLevel).MaxResource + DataManager.GetVipData(Player.Vip).SubTaxStorePlus;
		}
	}

	private void KillVassalRobberCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		UnityEngine.Debug.Log("KillVassalRobberCallback --------------- with code:" + code + " data:"+ data);
		if(code == NetworkManager.CODE_OK)
		{
			KillVassalRobberSuccess();
		}
	}
	
	private void KillVassalRobberSuccess()
	{
		robberCount = Constant.TAX_AVAILABLE_ROBBER_THRESHOLD;
		if(Event_Robber_Killed != null) Event_Robber_Killed();
	}
	
	public void KillVassalRobber()
	{
		// A request is sent only above the threshold; a successful reply sets the count back to
		// the threshold, so the check then fails until the count rises again.
		if(robberCount > Constant.TAX_AVAILABLE_ROBBER_THRESHOLD)
		{
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
			NetworkManager.KillVassalRebber(tBid, KillVassalRobberCallback);
		}
	}
}
