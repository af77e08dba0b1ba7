/*
 * Lets the player enter a name of two to seven characters and sends it to the server in one of two
 * modes chosen by RenameType: a first name through Rename, or a changed name that spends a prop
 * through UseRenameCard. Setting RenameType resets the title, hint and input, so it is set before
 * each use of the page. Server replies arrive in the callback methods, which store the new name on
 * Player and hide the page; a random name request only fills the input. On start, the confirm
 * label's layout depends on whether the channel name contains "japan".
 */
using UnityEngine;
using System;
using SimpleJson;

/// <summary>
/// NewName is the first naming, which RenameFinish ties to the tutorial's enter-name step;
/// UseRenameCard spends the prop held in PropId.
/// </summary>
public enum RenameType
{
    NewName = 0,
    UseRenameCard = 1,
}

public class InputNameUI : BaseUI
{
    public UIInput playerNameInput;
    public UILabel titleLabel;
    public UILabel inputLabel;
    public UILabel yesButtonLabel;//右下角确定label

    private RenameType mRenameType;
    /// <summary>
    /// The setter does more than store: it calls UpdateAll, which clears any typed text, even when
    /// the value is unchanged.
    /// </summary>
    public RenameType RenameType
    {
        get { return mRenameType; }
        set
        {
            mRenameType = value;
            UpdateAll();
        }
    }

    /// <summary>
    /// Defaults to the rename prop. The success handler updates the count of this prop.
    /// </summary>
    private PropId mPropId = PropId.RenamingProp;
    private string mNewName;//the name the pending Rename request sent
    public PropId PropId
    {
        set { mPropId = value; }
        get { return mPropId; }
    }
    void Start()
    {
        if (NetworkManager.GetChannelName().Contains("japan"))
        {
            yesButtonLabel.transform.localPosition = new Vector3(0, 13, 0);
            yesButtonLabel.spacingX = 0 ;
            yesButtonLabel.fontSize = 47;
        }
        else
        {
            yesButtonLabel.transform.localPosition = new Vector3(0, 0, 0);
            yesButtonLabel.spacingX = 20 ;
            yesButtonLabel.fontSize = 70;
        }
    }
    /// <summary>
    /// Picks the title by mode, with any unknown value falling back to the first-name title, then
    /// empties the input and shows the length hint.
    /// </summary>
    private void UpdateAll()
    {
        switch (mRenameType)
        {
            case RenameType.NewName:
                titleLabel.text = LocalizationTool.GetText("please_enter_player_name");
                break;
            case RenameType.UseRenameCard:
                titleLabel.text = LocalizationTool.GetText("please_enter_new_player_name");
                break;
            default:
                titleLabel.text = LocalizationTool.GetText("please_enter_player_name");
                break;
        }

        playerNameInput.value = string.Empty;
        inputLabel.text = LocalizationTool.GetText("2_to_7_characters");
    }
    
    /// <summary>
    /// 确定重命名
    /// </summary>
    public void ButtonConfirmOnClick()
    {
        // Length counts the string's characters: "ab" (2) and any seven-character name pass, while
        // one or eight characters show a dialog and nothing is sent.
        if (playerNameInput.value.Length < 2 
            || playerNameInput.value.Length > 7)//字符串不在合理长度区间内 弹出错误提示
        {
            UISystem.ShowDialog(LocalizationTool.GetText("player_name_length_error"),
                                string.Empty,
                                ConfirmStyle.Yes,
                                XiaoChanStyle.normal);
        }
        else
        {
            switch (mRenameType)
            {
                case RenameType.NewName:
                    mNewName = playerNameInput.value;
                    NetworkManager.Rename(mNewName, RenameFinish);
                    break;
                case RenameType.UseRenameCard:
                    NetworkManager.UseRenameCard(mPropId, playerNameInput.value, UseRenameCardFinish);
                    break;

                default:
                    break;
            }
        }
    }

    public void ButtonRandomNameOnClick()
    {
        // The reply only fills the input; the name is stored when the rename succeeds.
        NetworkManager.RandomName(GetRandomNameFinish);
    }

    /// <summary>
    /// 关闭页面
    /// </summary>
    public void ButtonCloseOnClick()
    {
        // Only the card mode can be closed; in NewName mode the button does nothing, so the page
        // stays until a rename succeeds.
        if (mRenameType == RenameType.UseRenameCard)
        {
            SetPageVisible(false, 0, 0);
        }
    }
    #region url回调
    void RenameFinish(SimpleJson.JsonObject data)
    {
        Debug.Log("RenameFinish --------------- " + data.ToString());

        int code = Convert.ToInt32(data["code"]);

        if (NetworkManager.CODE_OK == code)
        {
            // The name is the one sent, so edits made while the request was pending are not
            // stored.
            Player.PlayerName = mNewName;
            SetPageVisible(false, 0, 0);

            // The tutorial advances only when it sits at the enter-name step, so a rename at any
            // other time leaves its index untouched.
            if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterName)
            {
                TutorialManager.NextStep();
            }
        }
        else
        {
            UISystem.ShowDialog(data["msg"].ToString(),
                                string.Empty,
                                ConfirmStyle.Yes,
                                XiaoChanStyle.normal);
        }
    }

    void UseRenameCardFinish(JsonObject data)
    {
        Debug.Log("UseRenameCardFinish --------------- " + data.ToString());

        int code = Convert.ToInt32(data["code"]);

        if (NetworkManager.CODE_OK == code)
        {
            // Here the name comes from the server reply rather than the input, along with the
            // remaining card count. A non-OK code shows the server's message, as RenameFinish does.
            Player.PlayerName = Convert.ToString(data["newNick"]);
            // Indexes the prop table with mPropId, so PropId has to name the card that was spent
            // when confirm was pressed.
            GameSystem.Props[mPropId].PropCount = Convert.ToInt32(data["propNum"]);
            SetPageVisible(false, 0, 0);

            UISystem.ShowDialog(LocalizationTool.GetText("rename_success"),
                                null                               ,
                                ConfirmStyle.NoButton,
                                XiaoChanStyle.normal);
        }
        else
        {
            UISystem.ShowDialog(data["msg"].ToString(),
                                string.Empty,
                                ConfirmStyle.Yes,
                                XiaoChanStyle.normal);
        }
    }

    void GetRandomNameFinish(JsonObject data)
    {
        Debug.Log("GetRandomNameFinish --------------- " + data.ToString());

        int code = Convert.ToInt32(data["code"]);

        if (NetworkManager.CODE_OK == code)
        {
            // A non-OK code is ignored and the input keeps whatever it held.
            playerNameInput.value = data["name"].ToString();
        }
    }

    #endregion
}
