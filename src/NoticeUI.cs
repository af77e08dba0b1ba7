/// <summary>
/// The game's notice board.
/// </summary>
public class NoticeUI : BaseUI
{
    public UILabel noticeLabel;

    void Start()
    {
        UISystem.Instance.noticeUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the notice; atLogin: shown by itself after the login rather than by a tap.
    /// </summary>
    public void Show(bool visible, bool atLogin)
    {
        noticeLabel.text = LocalizationTool.GetText("notice_content");
        SetPageVisible(visible);
    }
}
