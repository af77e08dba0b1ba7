/*
 * Draws one troop row of the family arena lineup and passes on its clicks. Reset binds the row to
 * a soldier, copying its temporary storage and position, subscribes to that storage's hero change
 * event and redraws everything through UpdateAll. TokenOnClick toggles the row's position through
 * the config dialog's RequestPos and CancelPos and writes the result to the soldier's
 * TempPosition; the dialog's confirm check reads it through Pos. HeroOnClick hands the row's
 * storage to the hero chooser, and hero changes come back through the event to redraw the
 * portraits.
 */
using System.Collections.Generic;
using UnityEngine;

public class FamilyArenaArmyGroupItem : MonoBehaviour
{
    public UISprite tokenImageSprite;

    public UILabel numLabel;

    public UILabel soldierNameLabel;

    public UILabel soldierNumberLabel;

    public UILabel soldierLevelLabel;

    public UISprite soldierIcon;

    /// <summary>
    /// Up to ten troop figures; SoldierNumberUpdate decides how many are visible.
    /// </summary>
    public UISprite[] soldierImageSprites = new UISprite[10];

    /// <summary>
    /// One texture per hero slot, five in all.
    /// </summary>
    public UITexture[] heroTextures = new UITexture[5];

    private Soldier mSoldier;

    private BaseSoldierStorage mSoldierStorage;

    public BaseSoldierStorage SoldierStorage
    {
        get { return mSoldierStorage; }
    }

    public Soldier Soldier
    {
        get { return mSoldier; }
    }

    /// <summary>
    /// 0 means no position; otherwise it holds a number from the dialog's RequestPos.
    /// </summary>
    private int mPos;

    public int Pos
    {
        get { return mPos; }
    }

    /// <summary>
    /// Set by Reset. When false, TokenOnClick only plays its sound.
    /// </summary>
    private bool mCanConfig;

    public UIGrid gridUp;

    public UIGrid gridDown;

    public void Reset(Soldier pSoldier, bool canConfig)
    {
        // The old soldier's storage is unsubscribed first, so its hero changes stop redrawing this
        // row and the handler is not attached twice.
        if (mSoldier != null)
        {
            mSoldier.TempSoldierStorage.Event_Heros_Changed -= OnStorageHeroChanged;
        }
        mSoldier = pSoldier;
        if (mSoldier != null)
        {
            mSoldier.TempSoldierStorage.Event_Heros_Changed += OnStorageHeroChanged;
        }

        mSoldierStorage = mSoldier.TempSoldierStorage;
        mPos = mSoldier.TempPosition;
        mCanConfig = canConfig;
        UpdateAll();
    }




    public void TokenUpdate()
    {
        // A position above 0 shows the token with its number; 0 hides both.
        if (mPos > 0)
        {
            tokenImageSprite.gameObject.SetActive(true);
            numLabel.gameObject.SetActive(true);
            numLabel.text = mPos.ToString();
        }
        else
        {
            tokenImageSprite.gameObject.SetActive(false);
            numLabel.gameObject.SetActive(false);
        }
    }


    public void SoldierNameUpdate()
    {
        soldierNameLabel.text = Soldier.NameText;

        if (mSoldier.SoldierData != null)
        {
            soldierIcon.spriteName = string.Format("soldier_type_{0}", mSoldier.SoldierData.ArmyType);
        }
    }

    public void SoldierNumberUpdate()
    {
        // A negative population leaves the label empty, while 0 still shows 0.
        if (SoldierStorage.PopulationCount < 0)
        {
            soldierNumberLabel.text = string.Empty;
        }
        else
        {
            soldierNumberLabel.text = string.Format("{0}",
                SoldierStorage.PopulationCount);
        }

        // Figures shown: 0 for a population of 0 or less, population/20+1 below 100, and
        // 5+(population-100)/80 from 100 on, capped at 10. Examples: 45 gives 3, 260 gives 7, 900
        // gives 10.
        int count = 0;
        if (SoldierStorage.PopulationCount > 0 && SoldierStorage.PopulationCount < 100)
        {
            count = SoldierStorage.PopulationCount / 20 + 1;
        }
        else if (SoldierStorage.PopulationCount >= 100)
        {
            count = 5 + (SoldierStorage.PopulationCount - 100) / 80;
            if (count > 10)
            {
                count = 10;
            }
        }
        int index = 0;
        for (; index < count; index++)
        {
            soldierImageSprites[index].gameObject.SetActive(true);
        }
        for (; index < 10; index++)
        {
            soldierImageSprites[index].gameObject.SetActive(false);
        }
    }

    public void SoldierImageUpdate()
    {
        //重置图集
        int i;
        for (i = 0; i < soldierImageSprites.Length; i++)
        {
            soldierImageSprites[i].spriteName = Soldier.SpriteNameText;
        }

        UISpriteData spriteData = soldierImageSprites[0].GetAtlasSprite();
        if (spriteData != null)
        {
            // All figures share one sprite, so the first one's atlas data sizes them all. Height
            // is fixed at 53 and width keeps the aspect ratio with integer division: an 80x40
            // sprite gets width 106.
            int height = 53;
            int width = spriteData.width * height / spriteData.height;

            for (int j = 0; j < soldierImageSprites.Length; j++)
            {
                soldierImageSprites[j].height = height;
                soldierImageSprites[j].width = width;
            }
        }
    }

    public void SoldierLevelUpdate()
    {
        soldierLevelLabel.text = string.Format(LocalizationTool.GetText("level_"), (Soldier.DisplayLevel).ToString());
    }

    /// <summary>
    /// 武将图片
    /// </summary>
    public void HerosImageUpdate(Hero whichHero)
    {
        // Redraws every slot from the storage's hero list, whatever hero is passed. Occupied slots
        // get their portrait, empty ones up to HeroMaxCount are hidden, and the last loop hides
        // any left up to 5.
        int index = 0;
        for (; index < mSoldierStorage.Heros.Count; index++)
        {
            ArtResManager.LoadHeroImage(mSoldierStorage.Heros[index].SpriteNameText,
                heroTextures[index], false, 1f);
            heroTextures[index].gameObject.SetActive(true);
        }
        for (; index < Soldier.HeroMaxCount; index++)
        {
            heroTextures[index].gameObject.SetActive(false);
        }
        for (; index < 5; index++)
        {
            heroTextures[index].gameObject.SetActive(false);
        }
    }

    public void TokenOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // The sound plays before this check, so a locked row still makes its click sound.
        if (!mCanConfig) return;

        // Toggles the position. A held position is released, and CancelPos resets mPos to 0
        // through ref. Otherwise the lowest free position is taken, which is 0 when all five are
        // held.
        if (mPos > 0)
        {
            UISystem.Instance.familyUI.familyArenaContent.armyConfigDialog.CancelPos(ref mPos);
        }
        else
        {
            mPos = UISystem.Instance.familyUI.familyArenaContent.armyConfigDialog.RequestPos();
        }
        // The soldier keeps the same position as mPos, and the next Reset reads it back from
        // TempPosition.
        mSoldier.TempPosition = mPos;

        TokenUpdate();
    }

    public void SoldierOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowSoldierDescDialog(mSoldier);
    }

    public void HeroOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Same lock as the dialog's CanConfig: no change once configured or outside the joining
        // state.
        if (UISystem.Instance.familyUI.familyArenaContent.armyConfigDialog.HasConfig ||
            UISystem.Instance.familyUI.familyArenaContent.FamilyArenaState != FamilyArenaState.joining)
        {
            return;
        }
        List<IHeroStorage> otherHeroStorageList = new List<IHeroStorage>();

        // Only active rows count, and this row's own storage is among them.
        var myStorageList = UISystem.Instance.familyUI.familyArenaContent.armyConfigDialog.armyGroupItemList;
        for (int i = 0; i < myStorageList.Count; i++)
        {
            if (myStorageList[i].gameObject.activeSelf)
            {
                otherHeroStorageList.Add(myStorageList[i].SoldierStorage);
            }
        }
        
        UISystem.Instance.heroChoosingUI.EnterMeWithStorage(mSoldier.TempSoldierStorage,
            otherHeroStorageList, false, LocalizationTool.GetText("already_in_other_fa_army"));
    }

    /// <summary>
    /// 刷新武将图片和总战斗力
    /// </summary>
    public void HerosAndTotalFightingPowerUpdate(Hero whichHero)
    {
        // Only the portraits are redrawn here.
        HerosImageUpdate(null);
    }

    public void UpdateAll()
    {
        // Redraws every part of the row; Reset calls it once all fields are bound.
        TokenUpdate();

        SoldierNameUpdate();

        SoldierNumberUpdate();

        SoldierImageUpdate();

        SoldierLevelUpdate();


        HerosImageUpdate(null);
    }

    private void OnStorageHeroChanged(Hero whichHero)
    {
        // Handler for the storage's hero change event attached in Reset.
        HerosImageUpdate(whichHero);
    }


}
