using UnityEngine;

/// <summary>
/// One member's troop in the arena selection dialog; a tap places it in the lowest free slot or
/// takes it out again.
/// </summary>
public class FamilyArenaPlayerArmyItem : MonoBehaviour
{
    public UISprite headIconSprite;
    public UILabel nameLabel;
    public UILabel powerLabel;
    public UILabel posLabel;

    private FamilyArenaPlayerArmy mArmy;

    public void Reset(FamilyArenaPlayerArmy army)
    {
        mArmy = army;
        headIconSprite.spriteName = "head_icon_" + army.headIcon;
        nameLabel.text = army.playerName;
        powerLabel.text = army.fightingPower.ToString();
        UpdatePos();
    }

    public void ItemOnClick()
    {
        FamilyArenaArmySelectDialog dialog = UISystem.Instance.familyUI.familyArenaContent.armySelectDialog;
        if (!dialog.CanSelect())
        {
            return;
        }
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (mArmy.pos > 0)
        {
            dialog.CancelPos(ref mArmy.pos);
        }
        else
        {
            mArmy.pos = dialog.RequestPos();
        }
        UpdatePos();
    }

    private void UpdatePos()
    {
        posLabel.gameObject.SetActive(mArmy.pos > 0);
        posLabel.text = mArmy.pos.ToString();
    }
}
