using System;
using System.Text;
using UnityEngine;
using SimpleJson;
using GOLib.Tool;

/// <summary>
/// The login page (scene InitialUIScene): lists the servers from the account server, lets the player
/// pick one, starts loading, then connects to the picked game server and logs in.
/// </summary>
public class InitialUI : MonoBehaviour
{
    public GameObject pageGameObject;
    public UILabel serverListLabel;
    public UILabel selectedServerLabel;

    private static InitialUI instance;
    public static InitialUI Instance
    {
        get { return instance; }
    }

    private JsonArray servers = new JsonArray();
    private JsonObject selectedServer;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Asks the account server for the server list and shows it; selectDefault picks the first
    /// server. Sets GameManager's ServerListReceived once the list is in.
    /// </summary>
    public void GetServerList(bool selectDefault)
    {
        NetworkWaitingMask.ShowMask(true, "GetServerList");
        NetworkManager.Instance.GetServerList((data) => GetServerListFinish(data, selectDefault));
    }

    private void GetServerListFinish(JsonObject data, bool selectDefault)
    {
        NetworkWaitingMask.ShowMask(false, "GetServerList");
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            UISystem.ShowDialog(TextManager.GetText("network_error"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                                (ok) => GetServerList(selectDefault));
            return;
        }

        servers = (JsonArray)data["servers"];
        StringBuilder list = new StringBuilder();
        foreach (JsonObject server in servers)
        {
            list.AppendLine(string.Format("{0} {1} {2}", server["id"], server["name"],
                                          TextManager.GetText("server_state_" + server["state"])));
        }
        serverListLabel.text = list.ToString().TrimEnd();

        if (selectDefault && servers.Count > 0)
        {
            SelectServer(Convert.ToInt32(((JsonObject)servers[0])["id"]));
        }
        GameManager.Instance.ServerListReceived = true;
    }

    public void SelectServer(int serverId)
    {
        foreach (JsonObject server in servers)
        {
            if (Convert.ToInt32(server["id"]) == serverId)
            {
                selectedServer = server;
                selectedServerLabel.text = server["name"].ToString();
            }
        }
    }

    public void StartButtonOnClick()
    {
        if (selectedServer != null)
        {
            GameManager.Instance.ChangeState(GameManager.State.Loading);
        }
    }

    public void ConnectGameServer()
    {
        NetworkManager.Instance.ConnectGameServer(selectedServer["host"].ToString(), Convert.ToInt32(selectedServer["port"]), OnConnected);
    }

    private void OnConnected(JsonObject data)
    {
        string userName = PlayerProfile.LoadCachedUserName();
        if (string.IsNullOrEmpty(userName))
        {
            userName = "guest_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PlayerProfile.SaveCachedUserName(userName);
        }
        NetworkManager.Instance.Login(userName, Convert.ToInt32(selectedServer["id"]), OnLoginFinish);
    }

    /// <summary>
    /// The login reply carries the player's state, the global settings and the tutorial step; the
    /// pages are initialised and the main page opens.
    /// </summary>
    private void OnLoginFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            UISystem.ShowDialog(TextManager.GetText("login_failed"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                                (ok) => ConnectGameServer());
            return;
        }
        GameSystem.LoadPlayerData(data);
        Constant.Initialize();
        Constant.SyncGlobalData((JsonObject)data["global"]);
        TutorialManager.LoadServerData((JsonObject)data["tutorial"]);
        if (!NetworkManager.Instance.neverEnterGame && GameSystem.Instance.Event_ReenterGame_Finished != null)
        {
            GameSystem.Instance.Event_ReenterGame_Finished();
        }
        NetworkManager.Instance.neverEnterGame = false;
        CoroutineTool.DoCoroutine(InitHelper.RunInit(UISystem.Instance.EnterMainPage), null);
    }
}
