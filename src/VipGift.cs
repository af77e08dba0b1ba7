/*
 * Wraps the gift attached to one VIP level. An out-of-range level only logs a warning and leaves
 * GiftData null, and setting Gained always raises Event_Gained, even when the value is unchanged.
 */
using System;

public class VipGift
{
	public Action Event_Gained;
	
	SLGSanGuo.DataClass.GiftData giftData;
	int vipLevel;
	bool gained = false;
	
	public VipGift(int vipLevel)
	{
		this.vipLevel = vipLevel;
		if(vipLevel >=0 && vipLevel < DataManager.GetVipDatas().list.Count)
		{
			giftData = DataManager.GetGiftData(DataManager.GetVipData(vipLevel).GiftID);
		}
		else
		{
			UnityEngine.Debug.LogWarning("VipGift : invalid vipLevel");
		}
	}
	
	public SLGSanGuo.DataClass.GiftData GiftData
	{
		get{return giftData;}
	}
	
	public int VipLevel
	{
		get{return vipLevel;}
	}
	
	public bool Gained{
		get {return gained;}
		set{
			gained = value;
			if(Event_Gained!=null) Event_Gained();
		}
	}
}
