using UnityEngine;

/// <summary>
/// One vassal on the vassals page: its name, city level, tribute and robbers. A tap opens its
/// profile; the robber button kills its robbers.
/// </summary>
public class VassalItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel levelLabel;
    public UILabel taxLabel;
    public UILabel robberCountLabel;

    private Vassal mVassal;

    public void Reset(Vassal vassal)
    {
        if (mVassal != null)
        {
            mVassal.Event_Robber_Killed -= UpdateRobberCount;
        }
        mVassal = vassal;
        mVassal.Event_Robber_Killed += UpdateRobberCount;
        nameLabel.text = vassal.playerName;
        levelLabel.text = LocalizationTool.GetText("city_level_name_" + vassal.currrentLevel);
        taxLabel.text = vassal.CurrentTaxCount + "/" + vassal.MaxResourceCount;
        UpdateRobberCount();
    }

    private void UpdateRobberCount()
    {
        robberCountLabel.text = mVassal.robberCount.ToString();
    }

    public void ItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.subCity, mVassal.playerId, PKType.FromRanking, mVassal);
    }

    public void KillRobberOnClick()
    {
        mVassal.KillVassalRobber();
    }
}
