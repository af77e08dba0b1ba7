/*
 * Shows one recharge offer in a list. The RechargeId setter loads the offer's data and fills the
 * title, price, image and badge, and RefreshItem picks one badge and reward line from the player's
 * paid ids and limit-time flag. HasReward can add the double badge afterwards. A click asks the
 * server to start an order; on success the returned order signature goes to the SDK payment call
 * and, on iPhone, to the in-app purchase flow.
 */
using UnityEngine;
using System;
using SimpleJson;

public class RechargeItem : MonoBehaviour {
	
	public GameObject cutIcon;
	public UILabel    itemTitleLabel;
    public UISprite   itemIconSprite;
    public UILabel    moneyNumberLabel;
	public UILabel rewardPrompt;
    public GameObject doubleIcon;
    public GameObject limitTimeIcon;
    public GameObject firstPayIcon;

    int rechargeId;
    bool hasReward;
    NewRechargeData rechargeData;

    /// <summary>
    /// Hides all three badges first, so at most one is visible after the call; None leaves them all
    /// hidden.
    /// </summary>
    public void SetLabelIcon(LabelIcon  icon)
    {
        doubleIcon.SetActive(false);
        limitTimeIcon.SetActive(false);
        firstPayIcon.SetActive(false);
        switch(icon)
        {
            case LabelIcon.None: 
                break;
            case LabelIcon.Double:
                doubleIcon.SetActive(true);
                break;
            case LabelIcon.LimitTime:
                limitTimeIcon.SetActive(true);
                break;
            case LabelIcon.FirstPay:
                firstPayIcon.SetActive(true);
                break;
        }
    }
    public int RechargeId
    {
        get { return rechargeId; }
        set {
            rechargeId = value;
            // Reloads data only when none is cached or the cached row belongs to another id, so
            // setting the same id again reuses it.
            if(rechargeData == null || rechargeData.ID != rechargeId)
            {
                rechargeData = DataManager.GetNewRechargeData(rechargeId);
            }
            
            if(rechargeData != null)
            {
                // Argument 1 comes first: a Number of 60 yields "60" followed by the localized
                // resource name.
                itemTitleLabel.text = string.Format("{1}{0}", LocalizationTool.GetText("resource_name_9999"), rechargeData.Number.ToString()); 

                RefreshItem ();

                moneyNumberLabel.text = rechargeData.PriceName;
                itemIconSprite.spriteName = rechargeData.Image;
            }
        }
    }
	
	/// <summary>
	/// Needs rechargeData, so RechargeId must be set first. The checks run in order. The limit-time
	/// badge wins for an unpaid id while the player has that reward, then the first-pay badge for
	/// any unpaid id, then the double badge if hasReward. A paid id without hasReward shows no
	/// badge and hides the prompt.
	/// </summary>
	public void RefreshItem()
	{
		if(Player.HasRechargeLimitTimeReward && Player.PaidIds.Contains (rechargeId) == false){
			
			SetLabelIcon(LabelIcon.LimitTime);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.LimitTimeReward.ToString());
		}else if(Player.PaidIds.Contains (rechargeId) == false){
            SetLabelIcon(LabelIcon.FirstPay);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.OverTimeReward.ToString());
		}else if(hasReward){
            SetLabelIcon(LabelIcon.Double);
			rewardPrompt.gameObject.SetActive(true);
			rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.Reward.ToString());
		
		}else{
            SetLabelIcon(LabelIcon.None);
			rewardPrompt.gameObject.SetActive(false);
		}
	}
	
    public bool HasReward
    {
        get { return hasReward; }
        set
        {
            hasReward = value;

            // With id 0 only the flag is stored, and the badge and prompt are left as they are.
            if (rechargeId != 0)
            {
                if (hasReward)
                {
                    if (rechargeData == null || rechargeData.ID != rechargeId)
                    {
                        rechargeData = DataManager.GetNewRechargeData(rechargeId);
                    }
                    doubleIcon.gameObject.SetActive(true);
                    rewardPrompt.gameObject.SetActive(true);
					rewardPrompt.text = string.Format(LocalizationTool.GetText("reward_yuan_bao"), rechargeData.Reward.ToString());
                }
                else
                {
                    doubleIcon.gameObject.SetActive(false);
                    rewardPrompt.gameObject.SetActive(false);
                }
            }
        }
    }
    void Start()
    {
    }

    void Update()
    {
    }
    public void ItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The server reply arrives in PayStartFinish. rechargeData must already be loaded, so
        // RechargeId has to be set before a click.
        NetworkManager.Instance.PayStart(rechargeData.Price.ToString(), rechargeData.ID, PayStartFinish);
    }

    void PayStartFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("PayStartFinish --------------- with code:{0} data:{1}", code, data));

        // Any other code ends here without calling a payment SDK.
        if (NetworkManager.CODE_OK == code)
        {
            string orderSignature = data["orderGo"].ToString();
			string jrb = string.Empty;
			
			AndroidInterfaces.CallSdkPay(Player.UID.ToString(), rechargeData.Name, rechargeData.Price, orderSignature, rechargeData.ProductId);
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
              // Kept so that a failed App Store purchase cancels this order on the server.
              IAPManager.iapIdToOrderGoDict[rechargeData.ProductId] = orderSignature;
			  IAPManager.GetInstance().StartPurchase (rechargeData);
            }
        }
    }
}
