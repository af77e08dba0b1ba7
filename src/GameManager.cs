/*
 * Runs game startup as a small state machine that moves from Init to Launch to Login, and from
 * Loading to EnterGame. Start attaches the hot-data handler, enters Init (which asks for the
 * server address and moves straight on to Launch) and starts loading the packaged text data.
 * Network and loading callbacks only set flags, and Update polls those flags each frame to decide
 * when to change state or start the next request. The flags are serverInfoReceived,
 * ServerListReceived, gameLaunched and the retry timer. When hot data finishes, the text data is
 * loaded a second time and that load triggers scene loading and UI preparation.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using SimpleJson;
using GOLib.Tool;

using SLGSanGuo.DataClass;

public class GameManager : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Only the Init to Launch to Login steps and the Loading to EnterGame step are taken by code
    /// in this class; any other state is reached through the public ChangeState.
    /// </summary>
    public enum State
    {
        None,           // 没有任何状态
        Init,           // 初始化游戏（进游戏之前的初始化功能）
        Launch,         // 游戏启动，显示公司logo和进度条
        Login,          // 游戏登录
        Loading,        // 游戏专属数据预加载
        EnterGame,      // 开始进入游戏
    }
    #endregion

    // 状态变更事件
    public Action<State> Event_StateChanged;

    #region 全局属性定义
    /// <summary>
    /// Static backing field: writing it directly skips the report that the Phase setter sends.
    /// </summary>
    public static GamePhase phase = GamePhase.GAMEPHASE_PREPARE;

	public static GamePhase Phase 
	{
		get { return phase; }
		// Every assignment is reported, even when the new value equals the old one.
		set {
			phase = value;
			GameStateReporter.ReportGameState(phase);
		}
	}

    /// <summary>
    /// Starts at None, so the ChangeState(Init) call in Start passes ChangeState's inequality
    /// check.
    /// </summary>
    private GameManager.State state = GameManager.State.None;
    /// <summary>
    /// Only grows in the Launch case, so it holds the seconds spent in Launch since it began.
    /// </summary>
    private float timer = 0;

    /// <summary>
    /// Set only after the packaged text data loads successfully; Launch cannot advance until this
    /// is true.
    /// </summary>
    private bool gameLaunched = false;
    
    /// <summary>
    /// Set by InitLoginPage and consumed once by the Login case, together with serverInfoReceived.
    /// </summary>
    private bool startLoadingScene = false;
    /// <summary>
    /// Guards AssetManager.ProcessHotData so it is started once, not once per frame.
    /// </summary>
    private bool startUpdateHotData = false;
    /// <summary>
    /// Set by QueryServerAddressFinish on non-iPhone platforms, or by idfa_deviceid_replaceFinish
    /// on iPhone.
    /// </summary>
    private bool serverInfoReceived = false;
    private bool serverListReceived = false;
    /// <summary>
    /// Has a public setter so other code can report the server list; the Login case polls it.
    /// </summary>
    public bool ServerListReceived
    {
        get { return this.serverListReceived; }
        set { this.serverListReceived = value; }
    }

    // 游戏启动动画显示的持续时间
    private float launchPageDuration = 1f;
    // 游戏启动动画
    public GameLaunchUI gameLaunchUI;
    public EnterGameLoadUI gameLoadUI;
    #endregion

    #region 单例模式
    private static GameManager instance;
    /// <summary>
    /// Null until Awake runs.
    /// </summary>
    public static GameManager Instance
    {
        get { return instance; }
    }
    /// <summary>
    /// Dereferences instance, so reading it before Awake throws a NullReferenceException.
    /// </summary>
    public static GameManager.State GameState
    {
        get { return GameManager.instance.state; }
    }
    #endregion

    /// <summary>
    /// AssetManager is initialized here, before Start issues its LoadPackedData call.
    /// </summary>
    void Awake()
    {
        //--AssetManager初始化--- 
        AssetManager.Init();

        //splash
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            AndroidInterfaces.CallStartSplashActivity();
        }

        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        GameStateReporter.InitReporter();

        EnterGameLoadUI.Instance.loadingPage.gameObject.SetActive(false);

        // Both handlers are attached before the state machine and the text-data load begin.
        SceneManager.Instance.Event_ScenesMergeFinish += OnSceneMergeFinished;
        AssetManager.Event_ProcessHotDataFinish += OnHotDataFinished;

        // InitGame runs synchronously and itself switches to Launch, so state is already Launch
        // once this call returns.
        this.ChangeState(State.Init);

        // 加载UIs目录下的所有Font
        UISystem.InitStaticFontDict();
        UISystem.LoadReplacementFont();

        // 加载包内TextDatas
        CoroutineTool.DoCoroutine(AssetManager.LoadPackedData("TextDatas.unity3d", "TextDatas",
                                                                    OnPackageTextDataLoadFinished, true), null);
    }

    // Update is called once per frame
    void Update()
    {
        // Init and EnterGame have no case here; they do all their work in EnterState.
        switch (this.state)
        {
            //--------------------Init-------------------
            case State.None:
                break;

            //--------------------Launch-------------------
            case State.Launch:
                this.timer += Time.deltaTime;
                // With launchPageDuration of 1, the page stays up at least one second, and longer
                // if the packaged text data is still loading.
                if (this.timer > this.launchPageDuration && this.gameLaunched)
                {
                    //--------------------Login-------------------
                    this.ChangeState(GameManager.State.Login);
                }
                break;

            //--------------------Login-------------------
            case State.Login:
                // After a failed query the timer is 2 seconds. It counts down with
                // RealTime.deltaTime, and on reaching zero the flag is cleared before the query is
                // resent, so only one retry is pending at a time.
                if (this.queryServerAddressFailed && this.queryServerAddressTimer > 0)
                {
                    this.queryServerAddressTimer -= RealTime.deltaTime;
                    if (this.queryServerAddressTimer <= 0)
                    {
                        this.queryServerAddressFailed = false;

                        NetworkManager.Instance.QueryServerAddress(QueryServerAddressFinish);
                    }
                }

                // The two flags can be set in either order; the server list is requested on the
                // first frame both hold, and only once.
                if (this.startLoadingScene && this.serverInfoReceived)
                {
                    this.startLoadingScene = false;

                    //进入连接界面
                    InitialUI.Instance.GetServerList(true);
                }

                if (!this.startUpdateHotData && this.ServerListReceived)
                {
                    this.startUpdateHotData = true;
                    AssetManager.ProcessHotData();
                }
                break;

            //--------------------Loading-------------------
            //资源加载状态， 比如下载资源等，准备进入游戏
            case State.Loading:
                //--------------------EnterGame-------------------
                //进入游戏中
                if (AssetManager.verifyArtZipFinish)
                {
                    this.ChangeState(State.EnterGame);
                }
                else if (SceneManager.SceneMerged && !AssetManager.verifyArtZipStart)
                {
                    AssetManager.VerifyLocalArtData();
                }
                break;
        }

        // These managers are ticked every frame in every state.
        DownloadManager.Instance.Update();
        AssetManager.Update();
    }
    #region State

    //获取当前游戏状态
    public State GetCurrentState()
    {
        return this.state;
    }

    //进入某状态
    private void EnterState(State state)
    {
        switch (state)
        {
            case State.Init:
                this.InitGame();
                break;

            case State.Launch:
                this.LaunchGame();
                break;

            case State.Login:
                this.InitLoginPage();
                break;

            case State.Loading:
                this.StartGameLoading();
                break;

            case State.EnterGame:
                this.EnterGame();
                break;
        }
    }

    //退出某状态
    private void ExitState(State state)
    {
        // Every case only breaks, so leaving a state has no effect.
        switch (state)
        {
            case State.None:
            case State.Launch:
            case State.Login:
                break;

            case State.Loading:
                break;
        }
    }

    //切换游戏状态
    public void ChangeState(State state)
    {
        // The order is exit the old state, store the new one, notify listeners, then enter.
        // Because EnterState can call ChangeState again (Init does), listeners can see Init and
        // then Launch within one call.
        if (this.state != state)
        {
            this.ExitState(this.state);
            this.state = state;
            //泛型委托，在复杂事件中，可以为一个事件添加多个处理方法，且多个方法之间相互并不覆盖
            if (null != Event_StateChanged)
            {
                this.Event_StateChanged(this.state);
            }
            this.EnterState(this.state);
        }
    }

    //初始化游戏其他资源 加载场景
    private void InitGame()
    {
        // The server-address request only starts a coroutine, so the switch to Launch happens
        // before any reply.
        this.RequestServerInfo();

        //已经预先加载过字体、设计器Excel表单配置库
        this.ChangeState(State.Launch);
    }

    private void LaunchGame()
    {
        Debug.Log("开始启动游戏");
        this.gameLaunchUI.pageObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// This handles the second text-data load, which follows hot data. An error or a null object
    /// returns early, which skips LoadScenes and UISystem.PrepareInit.
    /// </summary>
    private void OnTextDataLoadFinished(string error, UnityEngine.Object loadObject)
    {
        if (null != error)
        {
            Debug.LogError(error);
            return;
        }

        if (null == loadObject)
        {
            Debug.LogError("加载本地化文本失败！");
            return;
        }

        DataManager.SetTextDatas(loadObject as TextDatas);

        // 标记TextData已加载
        DataManager.textDataLoaded = true;
        // 触发TextData加载完毕事件
        if (null != DataManager.Event_TextData_Loaded)
        {
            DataManager.Event_TextData_Loaded.Invoke();
        }

        SceneManager.Instance.LoadScenes();
        UISystem.PrepareInit();
    }

    /// <summary>
    /// Same handling as OnTextDataLoadFinished, but success sets gameLaunched, which the Launch
    /// case waits on, instead of loading scenes.
    /// </summary>
    private void OnPackageTextDataLoadFinished(string error, UnityEngine.Object loadObject)
    {
        if (null != error)
        {
            Debug.LogError(error);
            return;
        }

        if (null == loadObject)
        {
            Debug.LogError("加载包内本地化文本失败！");
            return;
        }

        DataManager.SetTextDatas(loadObject as TextDatas);

        // 标记TextData已加载
        DataManager.textDataLoaded = true;
        // 触发TextData加载完毕事件
        if (null != DataManager.Event_TextData_Loaded)
        {
            DataManager.Event_TextData_Loaded.Invoke();
        }

        this.gameLaunched = true;
    }

    private void OnSceneMergeFinished()
    {
    }

    /// <summary>
    /// The try around the load only covers starting the coroutine; if that throws, a dialog offers
    /// ExceptionConfirmCallback.
    /// </summary>
    private void OnHotDataFinished()
    {
        //加载文本数据
        try
        {
            Debug.Log("InitLoginPage(), Load TextDatas.unity3d ...");
			CoroutineTool.DoCoroutine(AssetManager.LoadPackedData("TextDatas.unity3d", "TextDatas", OnTextDataLoadFinished, false), null);
        }
        catch (Exception)
        {
            Debug.Log("InitLoginPage(), Load TextDatas.unity3d catch!");
            UISystem.ShowDialog("InitLoginPage(), Load TextDatas.unity3d Exception, game will restart", string.Empty, 
                                ConfirmStyle.Yes, XiaoChanStyle.normal, 
                                ExceptionConfirmCallback, null, "OK", string.Empty, true);
        }

        NetworkManager.Instance.ActiveGame(2);

        // A hot-fix failure is only logged, so startup continues without hot-fix data.
        try
        {
            HotFixTool.LoadHotFixDatas();
        }
        catch (Exception ex)
        {
            Debug.LogWarning("HotFixTool Error : " + ex.ToString());
        }
    }

    /// <summary>
    /// Deletes every file under PERSISTENT_DATA_PATH and all its subfolders, but leaves the folders
    /// themselves; the dialog result is ignored.
    /// </summary>
    public static void ExceptionConfirmCallback(bool result)
    {
        string[] list = System.IO.Directory.GetFiles(AssetManager.PERSISTENT_DATA_PATH, "*", System.IO.SearchOption.AllDirectories);

        foreach(string path in list)
        {
            System.IO.File.Delete(path);
        }
    }


    #endregion

    #region 联网请求
    //请求获取服务器地址
    private bool queryServerAddressFailed = false;
    /// <summary>
    /// Seconds left before a failed address query is retried; only counts down while
    /// queryServerAddressFailed is set.
    /// </summary>
    private float queryServerAddressTimer;

    public IEnumerator GetServerAddress()
    {
        // Waits one frame before showing the mask and sending the query.
        yield return 0;
        NetworkWaitingMask.ShowMask(true, "QueryServerAddress");
        NetworkManager.Instance.QueryServerAddress(QueryServerAddressFinish);
    }

    private void QueryServerAddressFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            NetworkWaitingMask.ShowMask(false, "QueryServerAddress");
            //初始化服务器地址
            NetworkManager.Instance.dataServerAddress = string.Format("http://{0}{1}", data["dataserver"].ToString(), "/data/{0}/{1}/{2}");
            NetworkManager.Instance.accountServerAddress = string.Format("http://{0}{1}", data["webserver"].ToString(), "/{0}");
            if (data.ContainsKey("logserver"))
            {
                GameStateReporter.RequestToggleState(string.Format("http://{0}{1}", data["logserver"].ToString(), "/{0}"));
            }

            // On iPhone an extra request must succeed before serverInfoReceived is set.
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                NetworkManager.Instance.idfa_deviceid_replace(idfa_deviceid_replaceFinish);
                NetworkWaitingMask.ShowMask(true, "idfa_deviceid_replace");
            }
            else
            {
                serverInfoReceived = true;
                NetworkManager.Instance.ActiveGame(1);
            }
        }
        else
        {
            queryServerAddressFailed = true;
            queryServerAddressTimer = 2f;
        }
    }

    private void idfa_deviceid_replaceFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            NetworkWaitingMask.ShowMask(false, "idfa_deviceid_replace");

            serverInfoReceived = true;
            NetworkManager.Instance.ActiveGame(1);
        }
        else
        {
            // As after a failed address query: the query is sent again in 2 seconds, and this
            // request after it.
            queryServerAddressFailed = true;
            queryServerAddressTimer = 2f;
        }
    }

    /// <summary>
    /// 请求服务器地址
    /// </summary>
    private void RequestServerInfo()
    {
        Debug.Log("开始请求服务器信息");
        CoroutineTool.DoCoroutine(GetServerAddress(), null);
    }
    #endregion

    #region UI初始化
    /// <summary>
    ///  UI CHANGE TO LoginPanel
    /// </summary>
    private void InitLoginPage()
    {
        // The scene loads additively next to the current one; the Login case then waits for server
        // info before asking for the server list.
        UnityEngine.Application.LoadLevelAdditive("InitialUIScene");
        this.startLoadingScene = true;
    }
    #endregion

    #region EnterGame
    /// <summary>
    /// GameManager changeTo Loading State
    /// </summary>
    private void StartGameLoading()
    {
        Debug.Log("开始加载游戏");
        //关闭UILogin所有控件
        InitialUI.Instance.pageGameObject.SetActive(false);

        // This loading page was hidden in Start and is first shown here.
        EnterGameLoadUI.Instance.loadingPage.gameObject.SetActive(true);
    }

    private void EnterGame()
    {
        Debug.Log("开始拉取用户信息，准备进入游戏！");
        InitialUI.Instance.ConnectGameServer();
    }
    #endregion
}
