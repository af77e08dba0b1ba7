/*
 * Links iOS in-app purchases to the game server. StartPurchase asks the native layer to buy a
 * product. Results come back as strings to the private handlers: a success is parsed and sent to
 * the server, and the server's reply tells the native side to report the product as consumed. A
 * failure cancels the matching server order found in iapIdToOrderGoDict. The static map filled in
 * Awake links recharge ids to store product ids.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using System;

public class IAPManager : MonoBehaviour {

    private static IAPManager instance;
    private bool crackerChecked;

    /// <summary>
    /// Static, so the maps are shared by all instances; Awake writes the same keys each time, so
    /// running it twice gives the same contents.
    /// </summary>
    public static Dictionary<string, string> Recharge2IAPMap = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by store product id; PurchaseFailed reads entries and removes one once its cancel
    /// request succeeds.
    /// </summary>
    public static Dictionary<string, string> iapIdToOrderGoDict = new Dictionary<string, string>();

    public static IAPManager GetInstance(){
        return instance;
    }
	// Use this for initialization
	void Awake () {
        instance = this;
        //Android
        Recharge2IAPMap["1001"] = "com.quatevia.tkd.diamond1";
        Recharge2IAPMap["1002"] = "com.quatevia.tkd.diamond2";
        Recharge2IAPMap["1003"] = "com.quatevia.tkd.diamond3";
        Recharge2IAPMap["1004"] = "com.quatevia.tkd.diamond4";
        Recharge2IAPMap["1005"] = "com.quatevia.tkd.diamond5";
        Recharge2IAPMap["1006"] = "com.quatevia.tkd.diamond6";

        Recharge2IAPMap["3001"] = "com.quatevia.tkd.diamond9";
        Recharge2IAPMap["3002"] = "com.quatevia.tkd.diamond10";
        Recharge2IAPMap["3003"] = "com.quatevia.tkd.diamond11";
        Recharge2IAPMap["2001"] = "com.quatevia.tkd.diamond7";
        Recharge2IAPMap["2002"] = "com.quatevia.tkd.diamond8";
    }

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}


	#region 新商店相关

	public void RequestProducts(){
		// A refresh is asked for only when recharge data exists and is flagged as updated, and
		// only on iPhone.
		if (DataManager.GetNewRechargeDatas() != null && DataManager.GetNewRechargeDatas().isDataUpdated)
		{
			if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer){
				iOSInterfaces.CallStartRefreshShopData();
			}
		}
	}

	public void StartPurchase(NewRechargeData rechargeData){
		// On any other platform this does nothing.
		if(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer){
			NetworkWaitingMask.ShowMask(true, "StartPurchase");
			NetworkManager.Instance.EnableAutoReconnect = true;
			string product = rechargeData.ProductId;

			iOSInterfaces.CallBuyShopItem(product);
		}

	}

	private void ProductsResponse(string param)
	{
		NetworkWaitingMask.ShowMask(false, "ProductsResponse");
		// The native layer sends the product count as a string; Convert.ToInt32 throws a
		// FormatException if it is not numeric.
		int productsCountWithRequestId = Convert.ToInt32(param);
		if (productsCountWithRequestId <= 0)
		{
			UISystem.ShowDialog(LocalizationTool.GetText("request_product_id_error"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
		}
	}

	private void PurchaseResult(string result)
	{
		UnityEngine.Debug.Log("PurchaseResult:" + result);
		NetworkWaitingMask.ShowMask(false, "PurchaseResult");
	}

	private void PurchaseSuccess(string transaction)
	{
		UnityEngine.Debug.Log("PurchaseSuccess:" + transaction);
		JsonObject transObj = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(transaction);
		// The native success message is a JSON object carrying transactionID and
		// transactionReceipt, which are forwarded unchanged.
		string transactionID = transObj["transactionID"].ToString();
		string transactionReceipt = transObj["transactionReceipt"].ToString();
		UnityEngine.Debug.Log("transactionID:" + transactionID + "|receipt:" + transactionReceipt);
		NetworkWaitingMask.ShowMask(false, "PurchaseSuccess");

		NetworkManager.Instance.PayAppstoreDone(transactionID, transactionReceipt, PayAppstoreDoneCallback);
	}

	private void PurchaseFailed(string result)
	{
		UnityEngine.Debug.Log("PurchaseFailed:" + result);
		NetworkWaitingMask.ShowMask(false, "PurchaseFailed");

		UISystem.ShowDialog("购买失败", string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);

        // The failure message is comma-separated and its second field is the product id, so a
        // message with fewer than two fields throws an IndexOutOfRangeException.
        string[] infos = result.Split(',');

       if (iapIdToOrderGoDict.ContainsKey(infos[1]))
       {
           NetworkManager.Instance.PayCancel(iapIdToOrderGoDict[infos[1]], data =>
               {
                   int code = Convert.ToInt32(data["code"]);
                   UnityEngine.Debug.Log(String.Format("PurchaseFailed-PayCancel----- with code:{0} data:{1}", code, data));
                   if (NetworkManager.CODE_OK == code)
                   {
                       // The entry is removed only on CODE_OK, so after a failed cancel it stays
                       // for a later failure of the same product.
                       iapIdToOrderGoDict.Remove(infos[1]);
                   }
               });
       }
	}

	private void PayAppstoreDoneCallback(JsonObject data)
	{
		NetworkWaitingMask.ShowMask(false, "PayAppstoreDoneCallback");
		int code = Convert.ToInt32(data["code"]);
		string receipt = data["receipt"].ToString();
		UnityEngine.Debug.Log(String.Format("PayAppstoreDoneCallbacks with code:{0}", code));

		// Any code other than CODE_NO_RESPONSE, including error codes, still sends the receipt
		// from the server reply to the native side.
		if (code != NetworkManager.CODE_NO_RESPONSE)
		{
			//--------报消耗------
			iOSInterfaces.CallRecieveProduct(receipt);
		}
	}

	private void RechargeFinished(JsonObject data)
	{
		NetworkWaitingMask.ShowMask(false, "RechargeFinished");
		int code = Convert.ToInt32(data["code"]);
		UnityEngine.Debug.Log(String.Format("RechargeFinished with code:{0}", code));
		// On success a fixed dialog is shown and the method returns; otherwise the raw code is
		// shown as the dialog text.
		if (NetworkManager.CODE_OK == code)
		{
			UISystem.ShowDialog("TODO:RechargeFinished", string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
			return;
		}

		UISystem.ShowDialog(data["code"].ToString(), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
	}

	#endregion
}
