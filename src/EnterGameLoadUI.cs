/*
 * Runs the startup loading page. Each frame it shows a status text for the current GameManager
 * phase. For the scene-loading, copying and unzipping phases it also sets the progress slider from
 * the counters those phases expose. Awake publishes the component through the static Instance and
 * fills a key-to-text table, which SliderValueChanged reads to show a copy percentage during
 * CopyLocalData.
 */
using System.Collections.Generic;
using UnityEngine;
public class EnterGameLoadUI : MonoBehaviour
{
    public UISprite[] sprites;
    public GameObject loadingPage;
    public GameObject oblelorLogo;
    public UIScrollView hillsScrollView;
    public UIScrollView treesScrollView;
    public UISlider slider;
    public UILabel loadingInfoLabel;
    public UITexture backgroundTexture;
    
    /// <summary>
    /// Assigned in Awake, so Instance stays null until a component has awakened and then points to
    /// the most recently awakened one.
    /// </summary>
    private static EnterGameLoadUI instance;
    /// <summary>
    /// In this class only the copying_local_data entry is read; a {0} in an entry takes a
    /// whole-number percent.
    /// </summary>
    private Dictionary<string, string> lockit4GameInit = new Dictionary<string, string>();

    public static EnterGameLoadUI Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        // EnterGameLoadUI Lockit 4 Game Init
        lockit4GameInit["init_game_scene"] = "正在加載遊戲場景";
        lockit4GameInit["get_server_address"] = "正在進入遊戲";
        lockit4GameInit["check_local_data_version"] = "檢查本地數據版本";
        lockit4GameInit["copying_local_data"] = "首次解壓約1分鐘，請您稍作等待...{0}%";
        lockit4GameInit["local_data_copied"] = "加載完成";
        lockit4GameInit["check_server_data_version"] = "檢查服務器數據版本";
        lockit4GameInit["downloading_server_data"] = "正在更新數據...{0}%";
        lockit4GameInit["verify_downloaded_server_data"] = "正在校驗新數據…";
        lockit4GameInit["copying_server_data"] = "正在復制新數據…";
        lockit4GameInit["start_game"] = "精彩即將開始";

        lockit4GameInit["network_error"] = "網絡似乎出了問題，請重新嘗試";
        lockit4GameInit["verify_server_data_failed"] = "校驗服務器數據失敗，嘗試重新請求...{0}%";
        lockit4GameInit["sync_server_data_error"] = "更新服務器數據出錯，請檢查遊戲版本";
    }

    void Start()
    {
    
    }

    /// <summary>
    /// Turns the slider's 0..1 value into a rounded percent (0.456 becomes 46) and writes it into
    /// the copy text, but only during CopyLocalData.
    /// </summary>
    public void SliderValueChanged()
    {
        int percent = Mathf.RoundToInt(slider.value * 100);
        if (GameManager.Phase == GamePhase.CopyLocalData)
        {
            loadingInfoLabel.text = string.Format(lockit4GameInit["copying_local_data"], percent);
        }
    }

    void Update()
    {
        string progressInfo = null;
        // Once art zip verification has started, a "loading_text_again_N" key (N is the phase's
        // integer value) is preferred if LocalizationTool has it. Otherwise "loading_text_N" is
        // used.
        if (AssetManager.verifyArtZipStart && LocalizationTool.HasKey(string.Format("loading_text_again_{0}", (int)GameManager.Phase)))
        {
            progressInfo = TextManager.GetText(string.Format("loading_text_again_{0}", (int)GameManager.Phase));
        }
        else
        {
            progressInfo = TextManager.GetText(string.Format("loading_text_{0}", (int)GameManager.Phase));
        }
        // With no text for the phase, the frame ends here and the slider is not touched either.
        if (progressInfo == null)
            return;
        // Rewritten every frame, so a percent text written by SliderValueChanged is replaced on
        // the next Update whenever text is found.
        loadingInfoLabel.text = progressInfo;

        switch (GameManager.Phase)
        {
            case GamePhase.InitGameScene:
            case GamePhase.MergeGameScene:
            case GamePhase.InitUI:
                // Each loaded scene counts 1 and each merged scene 0.5, so each scene is worth
                // 1.5, plus the init steps. With 4 scenes, 4 loaded, 2 merged and 0 of 10 init
                // steps: (4+1+0)/(6+10) = 0.3125.
                slider.value = ((SceneManager.CurrentLoadedSceneCount + SceneManager.CurrentMergedSceneCount * 0.5f + InitHelper.CurrentProgress) * 1.0f) / (SceneManager.TotalLoadedSceneCount * 1.5f + InitHelper.TotalProgress);
                break;
            case GamePhase.VerifyLocalArtFile:
            case GamePhase.CheckSeverDataVersion:
            case GamePhase.DownloadServerData:
            case GamePhase.VerifyDownloadedData:
                // These phases keep whatever slider value was set before.
                break;
            case GamePhase.CopyLocalData:
                // The 1.0f forces float division; with a zero total the float result is NaN or
                // infinity rather than an exception.
                slider.value = (AssetManager.ASSETBUNDLE_COPIED_COUNT * 1.0f) / (AssetManager.ASSETBUNDLE_TOTAL_COUNT);
                break;
            case GamePhase.UnzipLocalData:
                // Both casts matter: 3 of 12 gives 0.25 instead of integer 0.
                slider.value = (float)AssetManager.extractNumber / (float)AssetManager.extractCount;
                break;
        }
    }
}
