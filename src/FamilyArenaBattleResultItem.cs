/*
 * Turns one battle record from server JSON into FamilyArenaBattleResultData and shows it as a row
 * with an index, both sides' names and a win or lose label for each side. Parse fills only the
 * names, family ids, winner and time, while index is set by the caller. Clicking a row opens the
 * battle detail for the two family ids it holds.
 */
using System;
using SimpleJson;
using UnityEngine;

public class FamilyArenaBattleResultData
{
    public int index;

    public string attackerName;
    public string attackerPlatformFamilyId;

    /// <summary>
    /// Defaults to true; Parse always overwrites it.
    /// </summary>
    public bool isDefencerWin = true;
    public string defencerName;
    public string defencerPlatformFamilyId;
    public int defencerWinCount;
    public int defencerLastWinCount;

    public long time;

    public static FamilyArenaBattleResultData Parse(JsonObject jsonData)
    {
        FamilyArenaBattleResultData battleRsData = new FamilyArenaBattleResultData();

        // nick1, nick2 and time are optional and stay null or 0 when missing, while teamid1,
        // teamid2 and result are read without a check.
        if (jsonData.ContainsKey("nick1"))
        {
            battleRsData.attackerName = Convert.ToString(jsonData["nick1"]);
        }
        battleRsData.attackerPlatformFamilyId = Convert.ToString(jsonData["teamid1"]);

        if (jsonData.ContainsKey("nick2"))
        {
            battleRsData.defencerName = Convert.ToString(jsonData["nick2"]);
        }
        battleRsData.defencerPlatformFamilyId = Convert.ToString(jsonData["teamid2"]);

        // A result of 1 means the attacker won; any other value counts as a defender win.
        battleRsData.isDefencerWin = !(Convert.ToInt32(jsonData["result"]) == 1);

        if (jsonData.ContainsKey("time"))
        {
            battleRsData.time = Convert.ToInt64(jsonData["time"]);
        }

        return battleRsData;
    }
}

public class FamilyArenaBattleResultItem : MonoBehaviour
{
    public UILabel indexLabel;
    public UILabel attackerLabel;
    public UILabel attackerWinLabel;
    public UILabel defencerLabel;
    public UILabel defencerWinLabel;

    FamilyArenaBattleResultData mData;

    public void Reset(FamilyArenaBattleResultData pData)
    {
        mData = pData;
        if (mData != null)
        {
            // An index of 0 or below, which is the value when none was set, is shown as "-".
            if (mData.index > 0)
            {
                indexLabel.text = mData.index.ToString();
            }
            else
            {
                indexLabel.text = "-";
            }
            attackerLabel.text = mData.attackerName;
            defencerLabel.text = mData.defencerName;
            
            // The loser's label gets an orange-red effect colour (255, 100, 0) and the winner's
            // gets a green one (25, 161, 54).
            if (mData.isDefencerWin)
            {
                attackerWinLabel.text = LocalizationTool.GetText("result_lose");
                attackerWinLabel.effectColor = Constant.ColorByteToFloat(255, 100, 0, 255);

                defencerWinLabel.text = LocalizationTool.GetText("result_win");
                defencerWinLabel.effectColor = Constant.ColorByteToFloat(25, 161, 54, 255);
            }
            else
            {
                attackerWinLabel.text = LocalizationTool.GetText("result_win");
                attackerWinLabel.effectColor = Constant.ColorByteToFloat(25, 161, 54, 255);

                defencerWinLabel.text = LocalizationTool.GetText("result_lose");
                defencerWinLabel.effectColor = Constant.ColorByteToFloat(255, 100, 0, 255);
            }
        }
    }

    public void ItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // Passes both family ids so the detail view can fetch this particular match.
        UISystem.Instance.familyUI.familyArenaContent.ShowBattleDetail(mData.attackerPlatformFamilyId, mData.defencerPlatformFamilyId);
    }
}
