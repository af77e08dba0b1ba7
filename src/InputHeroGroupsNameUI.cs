/*
 * Collects a hero group name of one to four characters and hands it to the hero group page to
 * save, then hides itself; other lengths show an error whose delegate clears the input. On start,
 * the confirm label's position, height and font size depend on whether the channel name contains
 * "japan".
 */
using UnityEngine;

public class InputHeroGroupsNameUI : BaseUI
{
    public UIInput heroGroupsNameInput;
    public UILabel yesButtonLabel;
    /// <summary>
    /// 初始化
    /// </summary>
    void Start ()
    {
        if (NetworkManager.GetChannelName().Contains("japan"))
        {
            yesButtonLabel.transform.localPosition = new Vector3(0, 10, 0);
            yesButtonLabel.height = 46;
            yesButtonLabel.fontSize = 38; 
          
        }
        else
        {
            yesButtonLabel.transform.localPosition = new Vector3(0, 4, 0);
            yesButtonLabel.height = 60;
            yesButtonLabel.fontSize = 58; 
        }
    }
    /// <summary>
    /// 确定重命名
    /// </summary>
    public void ButtonConfirmOnClick()
    {
        // Both bounds are inclusive: "ab" (length 2) passes, while "" (0) and "abcde" (5) fail.
        if (heroGroupsNameInput.value.Length >= 1 && heroGroupsNameInput.value.Length <= 4)
        {
            UISystem.Instance.heroGroupUI.SaveCurrentHeroGroupsName(heroGroupsNameInput.value);
            SetPageVisible(false, 0, 0);
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_groups_name_length_error"),
           null,
           ConfirmStyle.NoButton,
           XiaoChanStyle.naughty,
           null,
           delegate { heroGroupsNameInput.value = string.Empty; });
        }
    }

    /// <summary>
    /// 关闭页面
    /// </summary>
    public void ButtonCLoseOnClick()
    {
        SetPageVisible(false, 0, 0);
    }
}
