/*
 * Account-server calls are HTTP GETs run as coroutines on accountServerAddress, while game-server
 * calls go through the single current AdvancedPomeloClient. Every game request enters pendingItems
 * and is finished at most once by Finish. It gets the server's reply, or a reply built locally by
 * NoResponse when there is no client or the connection drops. Client callbacks never run game code
 * directly: they queue actions that Update runs on the main thread. Requests made before
 * ConnectGameServer get a no-response reply, and the route helpers further down only build the
 * message and call Request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

/// <summary>
/// The game's network: HTTP requests to the account server whose address is in the ServerSetting
/// text asset, and the game server connection through AdvancedPomeloClient. Each pending game
/// server request is kept as a CallBackItem; replies are queued and their callbacks run on the main
/// thread in Update.
/// </summary>
public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Reply codes read from a reply's code field; callers such as InitialUI treat anything but
    /// CODE_OK as a failure.
    /// </summary>
    public const int CODE_OK = 200;
    public const int CODE_FAILED = 500;
    /// <summary>
    /// Code of the replies this class builds itself through NoResponse: an HTTP error or unparsable
    /// body, no game connection, or a connection lost while a request waited.
    /// </summary>
    public const int CODE_NO_RESPONSE = -1;

    private static NetworkManager instance;
    /// <summary>
    /// Lazy singleton: the first access creates a GameObject kept across scene loads and adds this
    /// component to it, so Update keeps draining replies whatever scene is loaded; later accesses
    /// return that same component.
    /// </summary>
    public static NetworkManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("NetworkManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<NetworkManager>();
            }
            return instance;
        }
    }

    // "http://host:port/data/{0}/{1}/{2}" and "http://host:port/{0}", set from the server address reply
    public string dataServerAddress;
    /// <summary>
    /// Must be set before any AccountRequest, since it is the format string the path fills; the
    /// path serverList, for example, replaces its {0}.
    /// </summary>
    public string accountServerAddress;
    /// <summary>
    /// Stays true until InitialUI's OnLoginFinish clears it after the first successful login; while
    /// true a lost connection does not reconnect on its own, and that method skips
    /// Event_ReenterGame_Finished.
    /// </summary>
    public bool neverEnterGame = true;
    /// <summary>
    /// Only gates OnLoseConnect's automatic reconnect; TryReconnect and the failed-connect dialog
    /// ignore it.
    /// </summary>
    public bool EnableAutoReconnect = true;

    /// <summary>
    /// The current game connection, or null before the first connect, after Disconnect, after a
    /// failed connect and after a loss; while null, Send answers each request at once with a
    /// no-response reply.
    /// </summary>
    private AdvancedPomeloClient client;
    /// <summary>
    /// Replays the last ConnectGameServer call with the same host, port and onConnected; the error
    /// dialog and TryReconnect both run it.
    /// </summary>
    private Action reconnectAction;
    /// <summary>
    /// One handler per route, kept so each new client gets the same push listeners as the one
    /// before.
    /// </summary>
    private readonly Dictionary<string, Action<JsonObject>> pushHandlers = new Dictionary<string, Action<JsonObject>>();
    /// <summary>
    /// Requests sent and not yet finished, in send order; Finish removes them, the justOne check
    /// looks them up and OnLoseConnect answers them.
    /// </summary>
    private readonly List<CallBackItem> pendingItems = new List<CallBackItem>();
    /// <summary>
    /// Filled by client callbacks and drained by Update; both sides lock it so the two never touch
    /// the queue at once.
    /// </summary>
    private readonly Queue<Action> mainThreadActions = new Queue<Action>();

    /// <summary>
    /// Runs every queued action this frame, including any that a running action queues, until the
    /// queue is empty.
    /// </summary>
    void Update()
    {
        while (true)
        {
            Action action;
            lock (mainThreadActions)
            {
                if (mainThreadActions.Count == 0)
                {
                    break;
                }
                action = mainThreadActions.Dequeue();
            }
            // Runs outside the lock, so a slow callback never blocks the client from queuing more.
            action();
        }
    }

    /// <summary>
    /// Closes the game connection when the application exits.
    /// </summary>
    void OnApplicationQuit()
    {
        Disconnect();
    }

    private void RunOnMainThread(Action action)
    {
        lock (mainThreadActions)
        {
            mainThreadActions.Enqueue(action);
        }
    }

    /// <summary>
    /// Builds a new object each call, so a callback that edits its reply cannot change the one
    /// another callback gets.
    /// </summary>
    private static JsonObject NoResponse()
    {
        JsonObject data = new JsonObject();
        data["code"] = CODE_NO_RESPONSE;
        return data;
    }

    #region Account server (HTTP)
    /// <summary>
    /// Waits for the GET to finish, then calls the callback once, if given, with the parsed object;
    /// on a transport error or a body that fails to parse it logs a warning and passes a
    /// no-response reply instead.
    /// </summary>
    private IEnumerator HttpGet(string url, Action<JsonObject> callback)
    {
        WWW www = new WWW(url);
        yield return www;
        JsonObject data = NoResponse();
        if (www.error == null)
        {
            try
            {
                // A body that is not a JSON object throws here, and data keeps its no-response
                // value.
                data = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(www.text);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Bad reply from " + url + ": " + e.Message);
            }
        }
        else
        {
            Debug.LogWarning("Request " + url + " failed: " + www.error);
        }
        // A null callback is allowed for fire-and-forget calls such as ActiveGame.
        if (callback != null)
        {
            callback(data);
        }
    }

    private void AccountRequest(string path, Action<JsonObject> callback)
    {
        // The path goes into the address unescaped: ActiveGame(3) requests activeGame?step=3 on
        // the account server.
        StartCoroutine(HttpGet(string.Format(accountServerAddress, path), callback));
    }

    /// <summary>
    /// Asks the account server named by the ServerSetting text asset for the data and web servers.
    /// </summary>
    public void QueryServerAddress(Action<JsonObject> callback)
    {
        TextAsset setting = Resources.Load("ServerSetting") as TextAsset;
        // Trim drops whitespace and line breaks around the host text so they do not end up inside
        // the URL.
        StartCoroutine(HttpGet("http://" + setting.text.Trim() + "/serverAddress", callback));
    }

    public void idfa_deviceid_replace(Action<JsonObject> callback)
    {
        AccountRequest("idfa", callback);
    }

    /// <summary>
    /// Activation ping for a start-up milestone; nothing waits for the answer.
    /// </summary>
    public void ActiveGame(int step)
    {
        AccountRequest("activeGame?step=" + step, null);
    }

    public void GetDataVersion(Action<JsonObject> callback)
    {
        AccountRequest("dataVersion", callback);
    }

    public void GetServerList(Action<JsonObject> callback)
    {
        AccountRequest("serverList", callback);
    }
    #endregion

    #region Game server
    /// <summary>
    /// Connects to a game server; onConnected runs on the main thread with the handshake reply. A
    /// refused connection, or one closed before the handshake's reply, shows the network error dialog,
    /// whose confirm tries again.
    /// </summary>
    public void ConnectGameServer(string host, int port, Action<JsonObject> onConnected)
    {
        // Closing the current client first clears the client field, so that client's disconnect
        // event, when it comes, only answers pending requests and neither reports a failed connect
        // nor reconnects.
        Disconnect();
        reconnectAction = () => ConnectGameServer(host, port, onConnected);
        // The mask keyed ConnectGameServer stays until the handshake reply or OnUnableConnect
        // hides it.
        NetworkWaitingMask.ShowMask(true, "ConnectGameServer");
        AdvancedPomeloClient newClient = new AdvancedPomeloClient(host, port, OnUnableConnect, null);
        // Shared by both callbacks below; both run on the main thread, so the disconnect handler
        // sees whether the handshake reply was already handled.
        bool handshaken = false;
        newClient.on("disconnect", data => RunOnMainThread(() =>
        {
            // A close before the handshake on the still-current client counts as a failed connect
            // and offers a retry; any other close, including one after Disconnect or after a newer
            // connect replaced this client, goes to OnLoseConnect.
            if (!handshaken && client == newClient)
            {
                OnUnableConnect("closed before the handshake");
            }
            else
            {
                OnLoseConnect(newClient);
            }
        }));
        // Push listeners registered through OnPush before this connect are attached to the new
        // client before it connects.
        foreach (KeyValuePair<string, Action<JsonObject>> pair in pushHandlers)
        {
            Listen(newClient, pair.Key, pair.Value);
        }
        // Set before connect so that a disconnect during the handshake finds client equal to this
        // client.
        client = newClient;
        // Sends an empty handshake message; its reply marks the connection usable and is passed on
        // to onConnected.
        client.connect(new JsonObject(), data => RunOnMainThread(() =>
        {
            handshaken = true;
            NetworkWaitingMask.ShowMask(false, "ConnectGameServer");
            onConnected(data);
        }));
    }

    /// <summary>
    /// The handler gets each message the game server pushes on the route, on the main thread, on
    /// this connection and the later ones.
    /// </summary>
    public static void OnPush(string route, Action<JsonObject> handler)
    {
        // Stored even without a connection, so the handler also reaches later clients that
        // ConnectGameServer creates.
        Instance.pushHandlers[route] = handler;
        if (Instance.client != null)
        {
            Instance.Listen(Instance.client, route, handler);
        }
    }

    private void Listen(AdvancedPomeloClient pomeloClient, string route, Action<JsonObject> handler)
    {
        // Each push is queued, so the handler runs on the main thread in Update rather than in the
        // client's callback.
        pomeloClient.on(route, data => RunOnMainThread(() => handler(data)));
    }

    public void Disconnect()
    {
        if (client != null)
        {
            // The field is cleared before disconnect is called, so the old client's disconnect
            // event sees it is no longer current.
            AdvancedPomeloClient old = client;
            client = null;
            old.disconnect();
        }
    }

    /// <summary>
    /// Clearing the client makes Send answer requests with no-response and lets TryReconnect's
    /// check pass; the dialog's confirm reruns the last ConnectGameServer.
    /// </summary>
    private void OnUnableConnect(string error)
    {
        Debug.LogWarning("Unable to connect the game server: " + error);
        client = null;
        NetworkWaitingMask.ShowMask(false, "ConnectGameServer");
        UISystem.ShowDialog(TextManager.GetText("network_error"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                            (ok) => reconnectAction());
    }

    /// <summary>
    /// The connection closed: every request still waiting gets a no-response reply; a game entered
    /// connects and logs in again while EnableAutoReconnect is set.
    /// </summary>
    private void OnLoseConnect(AdvancedPomeloClient lostClient)
    {
        // Only a loss of the current client clears the field and may reconnect; a replaced or
        // disconnected client just answers the waiting requests.
        bool lost = client == lostClient;
        if (lost)
        {
            client = null;
        }
        // Iterates over a copy because Finish removes each item from pendingItems; every waiting
        // request, whichever client it was sent on, gets the no-response reply.
        foreach (CallBackItem item in pendingItems.ToArray())
        {
            Finish(item, NoResponse());
        }
        // Auto reconnect also needs the game to have been entered once.
        if (lost && EnableAutoReconnect && !neverEnterGame)
        {
            TryReconnect();
        }
    }

    private void Send(CallBackItem item)
    {
        // A new justOne request is dropped without being sent whenever any request with the same
        // key is pending, and its callback never runs.
        if (item.justOne && pendingItems.Exists(p => p.requestKey == item.requestKey))
        {
            return;
        }
        // Added before the client check, since Finish ignores items it cannot remove; with no
        // client the callback still gets the no-response reply and the mask is hidden again.
        pendingItems.Add(item);
        if (item.needMask)
        {
            NetworkWaitingMask.ShowMask(true, item.requestKey);
        }
        if (client == null)
        {
            Finish(item, NoResponse());
            return;
        }
        // The reply is queued, so Finish and with it the callback run on the main thread.
        client.request(item.requestKey, item.msg, reply => RunOnMainThread(() => Finish(item, reply)));
    }

    private void Finish(CallBackItem item, JsonObject reply)
    {
        // Guards against a second finish: a reply arriving after OnLoseConnect already answered
        // the item is dropped.
        if (!pendingItems.Remove(item))
        {
            return;
        }
        if (item.needMask)
        {
            NetworkWaitingMask.ShowMask(false, item.requestKey);
        }
        // Only one callback runs: callback when set, else callback2, which also gets the item's
        // data.
        if (item.callback != null)
        {
            item.callback(reply);
        }
        else if (item.callback2 != null)
        {
            item.callback2(reply, item.data);
        }
    }

    /// <summary>
    /// Sends a game server request on the route; the callback gets the reply on the main thread.
    /// </summary>
    public static void Request(string route, JsonObject msg, Action<JsonObject> callback, bool needMask = true, bool justOne = false)
    {
        // A null msg is sent as an empty object; the mask is shown by default and justOne is off.
        Instance.Send(new CallBackItem(callback, null, route, msg ?? new JsonObject(), needMask, justOne));
    }

    public void Login(string username, int serverId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["username"] = username;
        msg["serverId"] = serverId;
        // The callback gets the login reply, which InitialUI's OnLoginFinish reads for the
        // player's state.
        Request("Login", msg, callback);
    }

    public static void UpdateTurtorialData(string content, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["content"] = content;
        // Sent without the waiting mask.
        Request("UpdateTurtorialData", msg, callback, false);
    }
    #endregion

    public static void ResetTraderBuyCount(Action<JsonObject> callback)
    {
        Request("ResetTraderBuyCount", null, callback);
    }

    public static void BuyExclusiveShopItem(int traderDataId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["id"] = traderDataId;
        Request("BuyExclusiveShopItem", msg, callback);
    }

    public static void RequestActivityExchangeDatas(Action<JsonObject> callback)
    {
        Request("RequestActivityExchangeDatas", null, callback);
    }

    /// <summary>
    /// Opens an order for the recharge package; the reply's orderGo names it.
    /// </summary>
    public void PayStart(string price, int rechargeId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["price"] = price;
        msg["rechargeId"] = rechargeId;
        Request("PayStart", msg, callback);
    }

    /// <summary>
    /// Hands the App Store's receipt of a paid purchase to the server, which credits the order.
    /// </summary>
    public void PayAppstoreDone(string transactionId, string receipt, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["transactionId"] = transactionId;
        msg["receipt"] = receipt;
        Request("PayAppstoreDone", msg, callback);
    }

    public void PayCancel(string orderGo, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["orderGo"] = orderGo;
        Request("PayCancel", msg, callback);
    }

    /// <summary>
    /// Connects and logs in again when the connection is lost, as the network error dialog does.
    /// </summary>
    public void TryReconnect()
    {
        // Does nothing while a client exists, including one still connecting, or before the first
        // ConnectGameServer.
        if (client == null && reconnectAction != null)
        {
            reconnectAction();
        }
    }

    /// <summary>
    /// Saves the workshop's crafting: the pieces made of each equipment since the last save.
    /// </summary>
    public static void MakeEquipment(Dictionary<ResourceId, int> equips, Action<JsonObject> callback)
    {
        // One {eid, num} entry per dictionary pair: a pair with key 3 and value 2 sends {eid:3,
        // num:2}, and an empty dictionary sends an empty list.
        JsonArray equipments = new JsonArray();
        foreach (KeyValuePair<ResourceId, int> equip in equips)
        {
            JsonObject item = new JsonObject();
            item["eid"] = (int)equip.Key;
            item["num"] = equip.Value;
            equipments.Add(item);
        }
        JsonObject msg = new JsonObject();
        msg["equipments"] = equipments;
        Request("MakeEquipment", msg, callback);
    }

    /// <summary>
    /// The distribution channel of this build, as the device reports it.
    /// </summary>
    public static string GetChannelName()
    {
        return AndroidInterfaces.CallGetChannel();
    }

    public static void GetHeroGroupData(Action<JsonObject> callback)
    {
        Request("GetHeroGroupData", null, callback);
    }

    /// <summary>
    /// Saves a hero preset {group:[{sid, hids}], gname, gtype} in the slot lineIndex.
    /// </summary>
    public static void SetHeroGroupData(int lineIndex, JsonObject data, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["lineid"] = lineIndex;
        msg["data"] = data;
        Request("SetHeroGroupData", msg, callback);
    }

    private static JsonArray HeroIds(List<Hero> heroList)
    {
        // Hero ids as ints in the list's order; an empty list gives an empty array.
        JsonArray hids = new JsonArray();
        foreach (Hero hero in heroList)
        {
            hids.Add((int)hero.Id);
        }
        return hids;
    }

    public static void DispatchBuildingHeros(BuildingId buildingId, List<Hero> heroList, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["sid"] = (int)buildingId;
        msg["hids"] = HeroIds(heroList);
        Request("DispatchBuildingHeros", msg, callback);
    }

    public static void DispatchInvadeHeros(SoldierId soldierId, List<Hero> heroList, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["sid"] = (int)soldierId;
        msg["hids"] = HeroIds(heroList);
        Request("DispatchInvadeHeros", msg, callback);
    }

    public static void DispatchAttackCityHeros(Dictionary<SoldierId, List<Hero>> heroLists, Action<JsonObject> callback)
    {
        // All soldiers go in one request, one {sid, hids} entry per dictionary pair.
        JsonArray list = new JsonArray();
        foreach (var item in heroLists)
        {
            JsonObject army = new JsonObject();
            army["sid"] = (int)item.Key;
            army["hids"] = HeroIds(item.Value);
            list.Add(army);
        }
        JsonObject msg = new JsonObject();
        msg["list"] = list;
        Request("DispatchAttackCityHeros", msg, callback);
    }

    public static void DispatchFamilyTeamHeros(List<Hero> heroList, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["hids"] = HeroIds(heroList);
        Request("DispatchFamilyTeamHeros", msg, callback);
    }

    public static void ResolveHeroSoul(HeroId heroId, int count, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["soulid"] = (int)heroId;
        msg["count"] = count;
        Request("ResolveHeroSoul", msg, callback);
    }

    public static void GetFamilyArenaArmyConfig(long uid, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["uid"] = uid;
        Request("GetFamilyArenaArmyConfig", msg, callback);
    }

    /// <summary>
    /// Sends the own arena line-up: each troop's soldier id, position and heroes.
    /// </summary>
    public static void SetFamilyArenaArmyConfig(List<Soldier> soldiers, Action<JsonObject> callback)
    {
        JsonArray troops = new JsonArray();
        foreach (Soldier soldier in soldiers)
        {
            JsonArray heros = new JsonArray();
            // Heroes come from each soldier's TempSoldierStorage and the position from
            // TempPosition.
            foreach (Hero hero in soldier.TempSoldierStorage.Heros)
            {
                heros.Add((int)hero.Id);
            }
            JsonObject troop = new JsonObject();
            troop["id"] = (int)soldier.Id;
            troop["pos"] = soldier.TempPosition;
            troop["heros"] = heros;
            troops.Add(troop);
        }
        JsonObject msg = new JsonObject();
        msg["troop"] = troops;
        Request("SetFamilyArenaArmyConfig", msg, callback);
    }

    public static void GetFamilyArenaArmySelect(Action<JsonObject> callback)
    {
        Request("GetFamilyArenaArmySelect", null, callback);
    }

    /// <summary>
    /// Sends the clan's arena selection: the members' uids and their slots, pair by pair.
    /// </summary>
    public static void SetFamilyArenaArmySelect(List<int> uids, List<int> positions, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        // Each int is boxed to object because a List<int> cannot be passed where a sequence of
        // objects is expected.
        msg["uids"] = new JsonArray(uids.ConvertAll(u => (object)u));
        msg["positions"] = new JsonArray(positions.ConvertAll(p => (object)p));
        Request("SetFamilyArenaArmySelect", msg, callback);
    }

    /// <summary>
    /// The clan arena's battles: one record a battle.
    /// </summary>
    public static void GetFamilyArenaBattleResult(Action<JsonObject> callback)
    {
        Request("GetFamilyArenaBattleResult", null, callback);
    }

    public static void GetFactionBattleTrickBagData(int type, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["type"] = type;
        Request("GetFactionBattleTrickBagData", msg, callback);
    }

    /// <summary>
    /// The faction battle's phase, the player's troop and leadership, and the faction's buff.
    /// </summary>
    public static void GetFactionBattleInfo(int type, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["type"] = type;
        Request("GetFactionBattleInfo", msg, callback);
    }

    /// <summary>
    /// Buys count units of the faction's buff with diamonds.
    /// </summary>
    public static void BuyFactionBattleBuff(int count, int type, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["count"] = count;
        msg["type"] = type;
        Request("BuyFactionBattleBuff", msg, callback);
    }

    /// <summary>
    /// Puts count props of the player's own into the faction team's bag.
    /// </summary>
    public static void AddFactionBattleTrickBag(int propId, int count, int type, Action<JsonObject> callback)
    {
        // Adding and using share TrickMsg's propId, count and type message.
        Request("AddFactionBattleTrickBag", TrickMsg(propId, count, type), callback);
    }

    /// <summary>
    /// Uses count props of the faction team's bag.
    /// </summary>
    public static void FactionBattleTrickBagUse(int propId, int count, int type, Action<JsonObject> callback)
    {
        Request("FactionBattleTrickBagUse", TrickMsg(propId, count, type), callback);
    }

    private static JsonObject TrickMsg(int propId, int count, int type)
    {
        JsonObject msg = new JsonObject();
        msg["propId"] = propId;
        msg["count"] = count;
        msg["type"] = type;
        return msg;
    }

    public static void FBGetShareTaskData(string username, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["username"] = username;
        Request("FBGetShareTaskData", msg, callback);
    }

    public static void FBAccountBind(string username, string facebookID, string[] inviterIDs, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["username"] = username;
        msg["facebookID"] = facebookID;
        // The string array goes into the JsonArray as it is, since a string[] already converts to
        // a sequence of objects, unlike the int lists above.
        msg["inviterIDs"] = new JsonArray(inviterIDs);
        Request("FBAccountBind", msg, callback);
    }

    public static void FBInviteFriend(int count, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["count"] = count;
        Request("FBInviteFriend", msg, callback);
    }

    public static void FBGetInviteReward(string username, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["username"] = username;
        Request("FBGetInviteReward", msg, callback);
    }

    public static void FBCompleteShareTask(int taskId, int kind, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["taskId"] = taskId;
        msg["kind"] = kind;
        Request("FBCompleteShareTask", msg, callback);
    }

    public static void FBGetShareTaskReward(int taskId, int kind, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["taskId"] = taskId;
        msg["kind"] = kind;
        Request("FBGetShareTaskReward", msg, callback);
    }
    #region Battles and mail
    /// <summary>
    /// Troops sent to a fight: {"soldier id": count}.
    /// </summary>
    private static JsonObject SoldiersMessage(Dictionary<SoldierId, int> soldiers)
    {
        // JSON object keys are strings, so each soldier id is written in decimal: 20 troops of
        // soldier 5 give {soldiers:{"5":20}}.
        JsonObject troops = new JsonObject();
        foreach (KeyValuePair<SoldierId, int> pair in soldiers)
        {
            troops[((int)pair.Key).ToString()] = pair.Value;
        }
        JsonObject msg = new JsonObject();
        msg["soldiers"] = troops;
        return msg;
    }

    public static void GetRobberInfo(Action<JsonObject> callback)
    {
        Request("GetRobberInfo", null, callback);
    }

    public static void InvadeFind(Action<JsonObject> callback)
    {
        Request("InvadeFind", null, callback);
    }

    public static void InvadeFight(Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback)
    {
        Request("InvadeFight", SoldiersMessage(soldiers), callback);
    }

    public static void RobberFight(int robberId, Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback)
    {
        JsonObject msg = SoldiersMessage(soldiers);
        // The target sits next to the soldiers field in the same message.
        msg["robberId"] = robberId;
        Request("RobberFight", msg, callback);
    }

    public static void RelicRobberFight(Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback)
    {
        Request("RelicRobberFight", SoldiersMessage(soldiers), callback);
    }

    public static void TutorialFight(Action<JsonObject> callback)
    {
        Request("TutorialFight", null, callback);
    }

    public static void PkFight(int uid, Dictionary<SoldierId, int> soldiers, Action<JsonObject> callback)
    {
        JsonObject msg = SoldiersMessage(soldiers);
        msg["uid"] = uid;
        Request("PkFight", msg, callback);
    }

    public static void RobberSweep(int robberId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["robberId"] = robberId;
        Request("RobberSweep", msg, callback);
    }

    public static void RelicRobberSweep(int robberId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["robberId"] = robberId;
        Request("RelicRobberSweep", msg, callback);
    }

    public static void GetRelicInfo(Action<JsonObject> callback)
    {
        Request("GetRelicInfo", null, callback);
    }

    public static void BuyAP(Action<JsonObject> callback)
    {
        Request("BuyAP", null, callback);
    }

    public static void ViewFormation(int uid, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["uid"] = uid;
        Request("ViewFormation", msg, callback);
    }

    public static void KillVassalRebber(int tBid, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["tBid"] = tBid;
        Request("KillVassalRebber", msg, callback);
    }

    public static void RequestMailList(Action<JsonObject> callback)
    {
        Request("RequestMailList", null, callback);
    }

    public static void ReadMail(int mailId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["mailId"] = mailId;
        Request("ReadMail", msg, callback);
    }

    public static void PvpReplay(int pkLogId, int mailId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        // Both the battle record's id and the id of the mail that carries it are sent.
        msg["pkLogId"] = pkLogId;
        msg["mailId"] = mailId;
        Request("PvpReplay", msg, callback);
    }
    #endregion

    public static void GetPlayerInfo(int uid, int platform, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["uid"] = uid;
        msg["platform"] = platform;
        Request("GetPlayerInfo", msg, callback);
    }

    public static void GetRankingFamilyInfo(int familyId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        // The family id goes under the key teamid.
        msg["teamid"] = familyId;
        Request("GetRankingFamilyInfo", msg, callback);
    }

    public static void BootOutSubCity(int uid, int tBid, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["uid"] = uid;
        msg["tBid"] = tBid;
        Request("BootOutSubCity", msg, callback);
    }

    public static void KickMember(int uid, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["uid"] = uid;
        Request("KickMember", msg, callback);
    }

    public static void FamilyAppoint(int uid, FamilyRole role, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["uid"] = uid;
        // The role is sent as its enum's int value.
        msg["role"] = (int)role;
        Request("FamilyAppoint", msg, callback);
    }

    public static void ChangeMyHeadIcon(int headIconId, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["icon"] = headIconId;
        Request("ChangeMyHeadIcon", msg, callback);
    }

    public static void Rename(string newName, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["nick"] = newName;
        Request("Rename", msg, callback);
    }

    public static void UseRenameCard(PropId propId, string newName, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        // The card's PropId is sent as an int, with the new nickname under nick.
        msg["propId"] = (int)propId;
        msg["nick"] = newName;
        Request("UseRenameCard", msg, callback);
    }

    public static void RandomName(Action<JsonObject> callback)
    {
        Request("RandomName", null, callback);
    }

    public static void GetSubCityInfo(Action<JsonObject> callback)
    {
        Request("GetSubCityInfo", null, callback);
    }

    public static void GetFamilyInfo(Action<JsonObject> callback)
    {
        Request("GetFamilyInfo", null, callback);
    }

    /// <summary>
    /// A chat message to the player of that uid, or to everyone with 0.
    /// </summary>
    public static void Chat(string content, int toUid, Action<JsonObject> callback)
    {
        JsonObject msg = new JsonObject();
        msg["content"] = content;
        msg["toUid"] = toUid;
        Request("Chat", msg, callback);
    }
}
