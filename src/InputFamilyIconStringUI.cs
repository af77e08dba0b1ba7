/*
 * Accepts a family icon string of at most one character, then stores it on the family page with
 * the fixed icon ID 999999 and hides both this page and the head icon chooser.
 */
using UnityEngine;

public class InputFamilyIconStringUI : BaseUI
{
    public UIInput playerNameInput;

    /// <summary>
    /// 确定输入
    /// </summary>
    public void ButtonConfirmOnClick()
    {
        if (playerNameInput.value.Length > 1)//字符串超过1个字符 弹出错误提示
        {
            // For longer input such as "ab", the delegate given to the dialog cuts the value to
            // "a", so the next confirm goes through; an empty value is not caught here and is
            // stored as is.
            UISystem.ShowDialog(LocalizationTool.GetText("family_icon_string_length_error"),
                 null,
                 ConfirmStyle.NoButton,
                 XiaoChanStyle.naughty,
                 null,
                 delegate { playerNameInput.value = playerNameInput.value[0].ToString(); });
        }
        else
        {
            UISystem.Instance.familyUI.SelectedFamilyIconString = playerNameInput.value;
            UISystem.Instance.familyUI.SelectedFamilyIconId = 999999;
            SetPageVisible(false, 0, 0);
            UISystem.Instance.headIconChoosingUI.SetPageVisible(false, 0, 0);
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
