/*
 * Represents one step on a relic exploration track and mirrors it to the shared top panel of
 * remainExplorationUI when its Step equals that UI's CurrentStep. Setting Type looks up the
 * matching RelicPosData and redraws the icon. Init shows the first entry of resList as this step's
 * reward, and GetReward applies resList to the player's stores before redrawing. Step should be
 * set before Type and Init, because both compare it with CurrentStep to decide whether to draw
 * locally or on the top panel.
 */
using UnityEngine;
using SLGSanGuo.DataClass;
using System.Collections.Generic;
using System;
using SimpleJson;

public class RemainExplorationItem : MonoBehaviour {
	
	public UITexture heroIcon;
	public UISprite icon;
	public UILabel nameLabel;
	public UILabel stepLabel;
	public UIAtlas resAtlas;

    /// <summary>
    /// Relic row for the current type, or null when no row in the UI's RelicPosDatas has that type.
    /// </summary>
    public RelicPosData relicData;
    public JsonObject rewardJson;

    JsonArray enemyJson;

    public List<BaseResource> resList = new List<BaseResource>();
	int type;
	int winEnemy;
	int step;

	public  int Step
	{
		get{return step;}
		// Writes the step into stepLabel; Init may later overwrite that label with the reward
		// count.
		set{
			step = value;
			stepLabel.text = step.ToString();
		}
	}
	
	public int Type 
	{
		get{return type;}
		set
		{	
			type = value;

            // Stops at the first row whose Type matches. Each non-match sets relicData to null, so
            // an empty dictionary or no match leaves it null and RefreshIcon takes its empty
            // branch.
            foreach (RelicPosData data in UISystem.Instance.remainExplorationUI.RelicPosDatas.dict.Values)
            {
				if(data.Type == type)
				{
                	relicData = data;
					break;
				}else{
					relicData = null;
				}
            }

            RefreshIcon();
		}
	}

	void Awake()
	{
	}
	
	/// <summary>
	/// Does nothing when resList is null or empty. For the current step the local icon and labels
	/// are left untouched, and only the top panel is updated.
	/// </summary>
	public void Init()
	{
		if(resList!=null && resList.Count>0)
		{
			if(UISystem.Instance.remainExplorationUI.CurrentStep != Step)
			{
				resAtlas = resList[0].SpriteAtlas;
				
				icon.atlas = resAtlas;
				icon.spriteName = resList[0].SpriteNameText;
				nameLabel.text = resList[0].NameText;
				stepLabel.text = resList[0].Count.ToString();
			}
			
			
			// The top panel always takes the first reward with its own atlas.
			UISystem.Instance.remainExplorationUI.targetResAtlas = resList[0].SpriteAtlas;
			UISystem.Instance.remainExplorationUI.targetResSprite.spriteName	= resList[0].SpriteNameText;
		}
	}

	public void ShowIcon(bool isShow)
	{
		icon.gameObject.SetActive (isShow);
	}

    public JsonArray EnemyJson
    {
        get { return enemyJson; }
        set { enemyJson = value; }
    }

    void FightCallBack(bool isFight)
    {
        if (isFight)
        { 
        }
    }

	/// <summary>
	/// The three bandit kinds draw a hero texture, and every other type draws a sprite from the
	/// item's atlas. When this item is the current step, the image goes to the top panel instead
	/// (ShowTopInfo 0 for heroes, 1 for sprites) and both local icons are hidden. With no relic
	/// data, the current step shows ShowTopInfo(3).
	/// </summary>
	public void RefreshIcon()
	{
        if(relicData != null)
        {
            switch((RelicType)type)
            {
                case RelicType.Bandit:
                    ArtResManager.LoadHeroImage(relicData.Image, heroIcon, false, 1f);
                    heroIcon.gameObject.SetActive(true);
                    icon.gameObject.SetActive(false);
                    if (UISystem.Instance.remainExplorationUI.CurrentStep == Step)
			        {
                        ArtResManager.LoadHeroImage(relicData.Image, UISystem.Instance.remainExplorationUI.targetTextrue, false, 1f);
				        UISystem.Instance.remainExplorationUI.ShowTopInfo(0);
                        heroIcon.gameObject.SetActive(false);
                        icon.gameObject.SetActive(false);
			        }
                    break;
                case RelicType.BigBandit:
                    ArtResManager.LoadHeroImage(relicData.Image, heroIcon, false, 1f);
                    heroIcon.gameObject.SetActive(true);
                    icon.gameObject.SetActive(false);
                    if (UISystem.Instance.remainExplorationUI.CurrentStep == Step)
			        {
                        ArtResManager.LoadHeroImage(relicData.Image, UISystem.Instance.remainExplorationUI.targetTextrue, false, 1f);
				        UISystem.Instance.remainExplorationUI.ShowTopInfo(0);
                        heroIcon.gameObject.SetActive(false);
                        icon.gameObject.SetActive(false);
			        }
                    break;
                case RelicType.Boss:
                    ArtResManager.LoadHeroImage(relicData.Image, heroIcon, false, 1f);
                    heroIcon.gameObject.SetActive(true);
                    icon.gameObject.SetActive(false);
                    if (UISystem.Instance.remainExplorationUI.CurrentStep == Step)
			        {
                        ArtResManager.LoadHeroImage(relicData.Image, UISystem.Instance.remainExplorationUI.targetTextrue, false, 1f);
				        UISystem.Instance.remainExplorationUI.ShowTopInfo(0);
                        heroIcon.gameObject.SetActive(false);
                        icon.gameObject.SetActive(false);
			        }
                    break;
                default:
                    icon.spriteName = relicData.Image;
                    heroIcon.gameObject.SetActive(false);
                    icon.gameObject.SetActive(true);
		            if(UISystem.Instance.remainExplorationUI.CurrentStep == Step)
		            {
		                UISystem.Instance.remainExplorationUI.ShowTopInfo(1);	
                        heroIcon.gameObject.SetActive(false);
                        icon.gameObject.SetActive(false);
			        }
                    break;
            }
        }
        else
        {
            // Clears the sprite name so a step without relic data shows nothing.
            icon.spriteName = string.Empty;
            heroIcon.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);

            if (UISystem.Instance.remainExplorationUI.CurrentStep == Step)
            {
                UISystem.Instance.remainExplorationUI.ShowTopInfo(3);
            }
        }
	}
	
	/// <summary>
	/// Applies resList only when EnemyJson is null. Hero souls and props have their counts raised,
	/// resources go through GameSystem.ChangeResourceCount, and each of these three shows a change
	/// popup. Soldiers only get the popup, and the listed AP, Contribution, Hero, VIP, VipExp and
	/// YuanBao cases do nothing. The icon is redrawn in every case.
	/// </summary>
	public void GetReward()
	{
        if (EnemyJson == null)
        {
            foreach (BaseResource res in resList)
            {
                switch ((ItemType)res.Type)
                {
                    case ItemType.AP:
                        break;
                    case ItemType.Contribution:
                        break;
                    case ItemType.Hero:
                        break;
                    case ItemType.HeroSoul:
                        // Indexes by the entry's Id cast to HeroId, so the dictionary must already
                        // hold that hero.
                        GameSystem.HeroSouls[(HeroId)res.Id].Count += res.Count;
                        UISystem.DisplayResourceChanged(GameSystem.HeroSouls[(HeroId)res.Id].Resource, res.Count);
                        break;
                    case ItemType.Prop:
                        GameSystem.Props[(PropId)res.Id].PropCount += res.Count;
                        UISystem.DisplayResourceChanged(GameSystem.Props[(PropId)res.Id].Resource, res.Count);
                        break;
                    case ItemType.Resource:
                        GameSystem.ChangeResourceCount((ResourceId)res.Id, res.Count);
                        UISystem.DisplayResourceChanged(GameSystem.Resources[(ResourceId)res.Id], res.Count);
                        break;
                    case ItemType.Soldier:
                        UISystem.DisplayResourceChanged(GameSystem.Soldiers[(SoldierId)res.Id].Resource, res.Count);
                        break;
                    case ItemType.VIP:
                        break;
                    case ItemType.VipExp:
                        break;
                    case ItemType.YuanBao:
                        break;
                }
            }
        }
		RefreshIcon();
	}
}
