/// <summary>
/// Start-up sub-phases shown by the loading page; the int value builds the text keys
/// loading_text_&lt;n&gt; and loading_text_again_&lt;n&gt;.
/// </summary>
public enum GamePhase
{
    GAMEPHASE_PREPARE = 0,
    InitGameScene = 1,
    MergeGameScene = 2,
    InitUI = 3,
    CopyLocalData = 4,
    UnzipLocalData = 5,
    VerifyLocalArtFile = 6,
    CheckSeverDataVersion = 7,
    DownloadServerData = 8,
    VerifyDownloadedData = 9,
}
