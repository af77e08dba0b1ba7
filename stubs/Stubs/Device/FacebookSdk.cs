// Stand-in for the Facebook SDK behind the Android bridge: a sign-in service holding the player's account, the
// invitations waiting for them and a few friends. Its answers reach the game as the device sends them: a message
// with one string to the object carrying the Facebook page.
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public static class FacebookSdk
{
    /// <summary>The object the device sends its answers to.</summary>
    public static string Receiver = "facebookUI";
    public static string PlayerId = "fb100001";
    /// <summary>Senders of the invitations (app requests) waiting for the player.</summary>
    public static List<string> Inviters = new List<string> { "fb100007" };
    public static List<string[]> Friends = new List<string[]>
    {
        new[] { "fb100002", "Zhang Fei" }, new[] { "fb100003", "Zhao Yun" }, new[] { "fb100004", "Ma Chao" },
        new[] { "fb100005", "Huang Zhong" }, new[] { "fb100006", "Zhuge Liang" },
    };
    public static bool LoggedIn;
    /// <summary>A test's own call: the next login answers "failed".</summary>
    public static bool FailNextLogin;
    /// <summary>What the player sent: "invite:ids", "share:title|text".</summary>
    public static List<string> Sent = new List<string>();

    public static void Login()
    {
        LoggedIn = !FailNextLogin;
        FailNextLogin = false;
        if (!LoggedIn)
        {
            Answer("LoginCallback", "failed");
            return;
        }
        var requests = new JsonArray();
        foreach (string id in Inviters) requests.Add(new JsonObject { ["from"] = new JsonObject { ["id"] = id } });
        Answer("LoginCallback", new JsonObject { ["id"] = PlayerId, ["data"] = requests }.ToString());
    }

    public static void GetInvitableFriends()
    {
        var friends = new JsonArray();
        foreach (string[] f in Friends) friends.Add(new JsonObject { ["id"] = f[0], ["name"] = f[1] });
        Answer("GetInvitableFriendsCallback", new JsonObject { ["data"] = friends }.ToString());
    }

    /// <summary>Answers the number of invitations sent.</summary>
    public static void SendInvitation(string title, string message, string ids)
    {
        Sent.Add("invite:" + ids);
        Answer("SendInvitationCallback", ids.Split(',', StringSplitOptions.RemoveEmptyEntries).Length.ToString());
    }

    public static void Share(string title, string description)
    {
        Sent.Add("share:" + title + "|" + description);
        Answer("ShareCallback", "succeed");
    }

    static void Answer(string method, string value)
    {
        GameObject receiver = GameObject.Find(Receiver);
        if (receiver != null) receiver.SendMessage(method, value);
    }
}
