// Stand-in for the iOS bridge's App Store calls (no App Store here): each call is kept, and the store answers
// as its plugin does, through UnitySendMessage to the IAPManager object. It never pays: a purchase fails,
// unless a test's own call sets PayPurchases.
using System.Collections.Generic;
using UnityEngine;

public class iOSInterfaces
{
    const string Receiver = "IAPManager";

    /// <summary>Every call made, as "method(arg)".</summary>
    public static List<string> Calls = new List<string>();
    /// <summary>Set only by a test's own call: the purchases asked for from then on are paid.</summary>
    public static bool PayPurchases;
    static int transactions;

    /// <summary>The store here sells no products: it answers a count of 0.</summary>
    public static void CallStartRefreshShopData()
    {
        Calls.Add("startRefreshShopData()");
        Answer("ProductsResponse", "0");
    }

    public static void CallBuyShopItem(string productId)
    {
        Calls.Add("buyShopItem(" + productId + ")");
        if (!PayPurchases)
        {
            Answer("PurchaseFailed", "2," + productId + ",payment refused");
            return;
        }
        string transaction = "T" + (++transactions);
        var answer = new SimpleJson.JsonObject { ["transactionID"] = transaction, ["transactionReceipt"] = "receipt:" + productId + ":" + transaction };
        Answer("PurchaseSuccess", answer.ToString());
    }

    /// <summary>Finishes (consumes) the transaction of the receipt.</summary>
    public static void CallRecieveProduct(string receipt)
    {
        Calls.Add("recieveProduct(" + receipt + ")");
    }

    static void Answer(string method, string message)
    {
        GameObject receiver = GameObject.Find(Receiver);
        if (receiver == null)
        {
            Debug.LogWarning("UnitySendMessage: no object " + Receiver);
            return;
        }
        receiver.SendMessage(method, message);
    }

    /// <summary>WeChat is not on this machine.</summary>
    public static bool CallIsWXInstalled()
    {
        Calls.Add("isWXInstalled()");
        return false;
    }

    public static void CallShareWebpageToWX(string url, string title, string description)
    {
        Calls.Add("shareWebpageToWX(" + url + ")");
    }
}
