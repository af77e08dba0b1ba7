/*
 * Lets the player turn some of a hero's souls into soul essence. An AdjustNumberControl moves
 * units from the soul count to the resolve count through OnTransformed. The labels show the
 * remaining souls and the essence gained at the hero quality's rate. Confirm sends the resolve
 * count to the server, whose reply sets the new soul count and grants the reward.
 */
using System;
using SimpleJson;
using UnityEngine;

public class ResolveHeroSoulDialog : FixedDialog 
{
	public AdjustNumberControl adjustNumberControl;
    public HeroSoulIconItem heroSoulIconItem;
    public UILabel heroSoulCountLabel;
    public UILabel condiSoulEssenceCountLabel;
    public UILabel gainedSoulEssenceCountLabel;
    public UILabel heroNameLabel;

    int mRate = 1;
    bool isInited = false;
    HeroSoul mHeroSoul = null;
    int mHeroSoulCount = 0;
    int mResolveSoulCount = 0;

    public void ShowResolveHeroSoulDialog(HeroId heroId)
    {
        // The control's input and output units are built only on the first show. Their lambdas
        // read the fields on each call, so later shows reuse them.
        if(!isInited)
        {
            InitAdjustNumberControl();
            isInited = true;
        }

        heroSoulIconItem.RefreshHeroSoulIcon(heroId);

        mHeroSoul = null;

        if (GameSystem.HeroSouls.ContainsKey(heroId))
        {
            mHeroSoul = GameSystem.HeroSouls[heroId];
        }
        else
        {
            // A hero with no soul entry returns here, after the icon refresh but before the page
            // is shown.
            return;
        }

        mHeroSoulCount = mHeroSoul.Count;
	    
        mRate = DataManager.GetSoulResolveData(mHeroSoul.Hero.HeroData.Quality).ResolveNum;
        // outputList[0] is the output unit added in InitAdjustNumberControl. Its rate is set on
        // every show because the hero quality can differ.
        adjustNumberControl.outputList[0].rate = mRate;
	    
        mResolveSoulCount = 0;

        SetPageVisible(true, 0, 0);

        UpdateAll();
    }

    void InitAdjustNumberControl()
    {
        adjustNumberControl.inputList.Clear();
        adjustNumberControl.outputList.Clear();

		adjustNumberControl.Event_Alert = (AlertMsg msg, object obj) => {};
		

        adjustNumberControl.Event_Transformed = OnTransformed;

        AdjustUnit input = new AdjustUnit();
        input.unitObject = mHeroSoulCount;
        input.getCurrentAmount = (object obj) => { return mHeroSoulCount; };
        input.getLowerLimit = (object obj) => {return 0;};
        input.rate = 1;

        adjustNumberControl.inputList.Add(input);

        AdjustUnit output = new AdjustUnit();
        output.unitObject = mResolveSoulCount * mRate;
        output.getCurrentAmount = (object obj) => { return mResolveSoulCount * mRate; };
        output.getLowerLimit = (object obj) => { return 0; };

        adjustNumberControl.outputList.Add(output);

    }

    /// <summary>
    /// Moves count units from the souls held to the souls to resolve. Example: 10 souls, rate 3 and
    /// count 2 give 8 souls left, 2 to resolve and a gained label of 6.
    /// </summary>
    void OnTransformed(int count)
    {
        mResolveSoulCount += count;
        mHeroSoulCount -= count;

        UpdateAll();
    }

    void UpdateAll()
    {
        UpdateCondiSoulResolveCount();
        UpdateHeroSoulCount();
        UpdateResolveCount();
        UpdateHeroName();
    }

    void UpdateCondiSoulResolveCount()
    {
		// Shows the essence the player would hold after resolving: the current stock plus the
		// resolve count times the rate.
		condiSoulEssenceCountLabel.text = string.Format(LocalizationTool.GetText("condi_essence_count_"), (GameSystem.GetResourceCount(ResourceId.SoulEssence) + mResolveSoulCount * mRate));
    }

    void UpdateHeroSoulCount()
    {
        heroSoulCountLabel.text = "x" + mHeroSoulCount.ToString();
    }

    void UpdateResolveCount()
    {
        gainedSoulEssenceCountLabel.text = (mResolveSoulCount * mRate).ToString();
    }

    void UpdateHeroName()
    {
		heroNameLabel.text = string.Format(LocalizationTool.GetText("soul_name"), mHeroSoul.Hero.NameText);
	}

    public void ConfirmOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if(mResolveSoulCount > 0)
        {
            NetworkManager.ResolveHeroSoul(mHeroSoul.Hero.Id, mResolveSoulCount, ResolveHeroSoulCallback);
        }
	}

    public void CancelOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        CloseOnClick();
    }

    public void HeroSoulOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (mHeroSoul != null)
        {
            UISystem.ShowHeroDescDialog(mHeroSoul.Hero);
        }
    }

    void ResolveHeroSoulCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("ResolveHeroSoulCallback --------------- with code:{0} data:{1}", code, data));

        if(NetworkManager.CODE_OK == code)
        {
            HeroId heroId = (HeroId)Convert.ToInt32(data["soulid"]);
            int soulNum = Convert.ToInt32(data["soulnumNew"]);

            // The local count is replaced with the server's value rather than reduced by the
            // resolve count.
            GameSystem.HeroSouls[heroId].Count = soulNum;

            ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, false);

            SetPageVisible(false, 0, 0);
        }
    }

	public void CloseOnClick() {
		SetPageVisible(false, 0, 0);
	}
}
