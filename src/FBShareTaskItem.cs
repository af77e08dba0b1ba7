/*
 * Renders one share task row from an FBTaskData and the Facebook progress and state dictionaries:
 * a condition title, a progress text, up to four reward slots and a button showing share, gain or
 * the already-gained mark. Setting FBTaskData to a non-null value runs RefreshReward, which ends
 * with RefreshButtonState; clicks pass the item itself through Event_OnClick.
 */
using System;
using SLGSanGuo.DataClass;
using UnityEngine;
using System.Linq;

public class FBShareTaskItem : MonoBehaviour
{
    public Action<FBShareTaskItem> Event_OnClick;

    public UISprite[] activityAtlasSprites;
    public UISprite[] DynamicSprites
    {
        get
        {
            return activityAtlasSprites;
        }
    }

    public GameObject blackMask;

    public UILabel titleLabel;
    public UILabel progressLabel;
    public GameObject[] rewards;

    public UIButton gainButton;

    public GameObject activeBtn;
    public UILabel activeLabel;
    public GameObject inActiveBtn;
    public UILabel inActiveLabel;
    public GameObject hasGain;

    SLGSanGuo.DataClass.FBTaskData fbTaskData;
    public SLGSanGuo.DataClass.FBTaskData FBTaskData
    {
        set
        {
            fbTaskData = value;
            // Null is stored but skips the refresh, so the old labels stay shown.
            if (fbTaskData != null)
            {
                RefreshReward();
            }
        }
        get
        {
            return fbTaskData;
        }
    }


    public void RefreshReward()
    {
        //title、num的赋值
        if (fbTaskData.Condition == 1)
        {
            // ConditionValue packs two digits, e.g. 53 gives quality 5 and evolve level 3, which
            // fill the title as evolve name then quality name.
            int heroQuality = fbTaskData.ConditionValue / 10;
            int evolveLevel = fbTaskData.ConditionValue % 10;

            string quality = TextManager.GetText(string.Format("hero_quality_{0}", heroQuality));
            string evolves = TextManager.GetText(string.Format("name_prefix_evolve_{0}", evolveLevel));

            titleLabel.text = string.Format(TextManager.GetText(string.Format("fb_share_condition_{0}", fbTaskData.Condition)), evolves, quality);

        }
        else if (fbTaskData.Condition == 0)
        {
            string level = TextManager.GetText(string.Format("city_level_name_{0}", fbTaskData.ConditionValue));

            titleLabel.text = string.Format(TextManager.GetText(string.Format("fb_share_condition_{0}", fbTaskData.Condition)), level);
        }
        else
        {
            titleLabel.text = string.Format(TextManager.GetText(string.Format("fb_share_condition_{0}", fbTaskData.Condition)), fbTaskData.ConditionValue);
        }

        progressLabel.gameObject.SetActive(true);

        int currentValue = 0;
        if (Facebook.ShareTaskProgressDict.ContainsKey(fbTaskData.Condition))
        {
            currentValue = Facebook.ShareTaskProgressDict[fbTaskData.Condition];
        }

        // Condition 1 shows 1/1 once recorded progress reaches ConditionValue, else 0/1; condition
        // 0 reads City.CityLevel; others show recorded progress, or 0, over the target.
        if (fbTaskData.Condition == 1)
        {
            bool hasQuality = false;
            if (Facebook.ShareTaskProgressDict.ContainsKey(fbTaskData.Condition) && fbTaskData.ConditionValue <= Facebook.ShareTaskProgressDict[fbTaskData.Condition])
            {
                hasQuality = true;
            }
            progressLabel.text = string.Format("{0}/{1}", hasQuality ? "1" : "0", 1);
        }
        else if (fbTaskData.Condition == 0)
        {
            progressLabel.text = string.Format("{0}/{1}", City.CityLevel, fbTaskData.ConditionValue);
        }
        else
        {
            progressLabel.text = string.Format("{0}/{1}", currentValue, fbTaskData.ConditionValue);
        }

        // Slot i shows and resets its first MailAttachmentItem, searched including inactive
        // children, with index i of the three parallel reward lists, which must be at least as
        // long as RewardTypeList.
        for (int i = 0; i < 4; i++)
        {
            if (i < fbTaskData.RewardTypeList.Count)
            {
                rewards[i].SetActive(true);
                var mailAttachmentItems = rewards[i].GetComponentsInChildren<MailAttachmentItem>(true);
                if (mailAttachmentItems[0] == null)
                {
                    Debug.LogError("Error MailAttachmentItem:" + i);
                }
                else
                {
                    mailAttachmentItems[0].Reset(fbTaskData.RewardIdList[i], (ItemType)fbTaskData.RewardTypeList[i], fbTaskData.RewardCountList[i]);
                }
            }
            else
            {
                rewards[i].SetActive(false);
            }
        }

        RefreshButtonState();
    }

    public void RefreshButtonState()
    {
        int currentValue = 0;
        if (Facebook.ShareTaskProgressDict.ContainsKey(fbTaskData.Condition))
        {
            currentValue = Facebook.ShareTaskProgressDict[fbTaskData.Condition];
        }

        // Uses the dictionary progress, defaulting to 0, for every condition, including condition
        // 0.
        bool achieve = currentValue >= fbTaskData.ConditionValue;


        gainButton.isEnabled = achieve;

        hasGain.SetActive(false);
        // No entry or state 0 means not yet shared, and achieve picks the active or inactive share
        // button; 1 shows the gain button; 2 hides both and shows the gained mark; other values
        // leave the buttons as they were.
        if (!Facebook.ShareTaskStateDict.ContainsKey(fbTaskData.ID) || Facebook.ShareTaskStateDict[fbTaskData.ID] == 0)
        {
            if (achieve)
            {
                inActiveBtn.SetActive(false);
                activeBtn.SetActive(true);
                activeLabel.text = TextManager.GetText("share");
            }
            else
            {
                inActiveBtn.SetActive(true);
                activeBtn.SetActive(false);
                inActiveLabel.text = TextManager.GetText("share");
            }
        }
        else if (Facebook.ShareTaskStateDict[fbTaskData.ID] == 1)//领取
        {
            inActiveBtn.SetActive(false);
            activeBtn.SetActive(true);
            activeLabel.text = TextManager.GetText("gain");
        }
        else if (Facebook.ShareTaskStateDict[fbTaskData.ID] == 2)//已经领取
        {
            inActiveBtn.SetActive(false);
            activeBtn.SetActive(false);
            hasGain.SetActive(true);
        }
    }

    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
}
