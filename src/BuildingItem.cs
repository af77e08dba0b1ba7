/*
 * Shows one building tile: its sprite, a vertically stacked name with level, a construction hammer
 * and a description built from the building's level data and its heroes' unlocked skills.
 * Assigning Building unhooks the old building's events, redraws everything, then hooks the new
 * building's build, level, hero and impact events. For House it also hooks the player's VIP event,
 * and for four ids it adds a click button that opens a building page. Events then route to
 * UpdateDescription or to the hammer and name refresh. HeroChanged keeps a list of heroes whose
 * level events are hooked so they can be unhooked when the roster changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class BuildingItem : MonoBehaviour
{
	public UISprite image;
	public GameObject hammerRot;
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public BuildingLevelUpVFX buildingLevelUpVFX;
	/// <summary>
	/// Sprites handed to DynamicAtlasProvider in Start so the building atlas can be attached to
	/// them.
	/// </summary>
	public UISprite[] dynamicSprites;

	private Building building;
	public Building Building
	{
		get { return building; }
		set
		{
			// Unhooking mirrors the hooks below; the VIP handler is removed only for House because
			// only House adds it, and removing a handler that was never added, as with the impact
			// event on non-produce buildings, is a no-op for C# events.
			if (building != null) {
				building.Event_BuildStart -= BuildingBuildStart;
				building.Event_LevelChanged -= BuildingLevelChanged;
				building.Event_Heros_Changed -= HeroChanged;
				building.Event_ProduceImpact_Changed -= OnImpactChanged;
				if (building.Id == BuildingId.House) {
					Player.Instance.Event_VipLevelChanged -= Vipchanged;
				}
			}
			// The previous building's training button goes, so buttons and click handlers do not
			// stack on this tile.
			if (trainingButton != null) {
				Destroy(trainingButton);
			}
			building = value;
			// Refresh redraws sprite, name, description and hammer from the new building's current
			// state; the events hooked afterwards only patch parts of it.
			Refresh();
			if (building != null) {
				building.Event_BuildStart += BuildingBuildStart;
				building.Event_LevelChanged += BuildingLevelChanged;
				building.Event_Heros_Changed += HeroChanged;
				if (building.Id == BuildingId.House) {
					Player.Instance.Event_VipLevelChanged += Vipchanged;
				}
				// Called with null to hook the current heroes' level events and draw the
				// description; HeroChanged does not use its argument.
				HeroChanged(null);
				// Only produce-type buildings hook the impact event, so impact changes redraw the
				// description for them alone.
				if (building.BuildingData.Type == BuildingType.produce) {
					building.Event_ProduceImpact_Changed += OnImpactChanged;
				}
				if (building.Id == BuildingId.ArmyTrainHouse) {
					// A new UIButton is added on every assignment of a matching building; the
					// previous one was destroyed above.
					UIButton _uiButton = trainingButton = gameObject.AddComponent<UIButton>();
					// Hover and press colour tweens act on the building image rather than on this
					// object.
					_uiButton.tweenTarget = image.gameObject;
					EventDelegate.Add(_uiButton.onClick, delegate() {
						// The lambda reads the Building property at click time, so it follows
						// whatever building is assigned then. BuildState Building means under
						// construction, so that message takes priority over the not-built one.
						if (Building.Level > 0 && Building.BuildState != BuildState.Building) {
							UISystem.Instance.armyTrainingUI.SetPageVisible(true);
						}
						else if (Building.BuildState == BuildState.Building) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_in_construction"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
						else if (Building.Level <= 0) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_not_built"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
					});
				}
				else if (building.Id == BuildingId.HeroTrainHouse) {
					UIButton _uiButton = trainingButton = gameObject.AddComponent<UIButton>();
					_uiButton.tweenTarget = image.gameObject;
					EventDelegate.Add(_uiButton.onClick, delegate() {
						if (Building.Level > 0 && Building.BuildState != BuildState.Building) {
							UISystem.Instance.heroTrainingUI.SetPageVisible(true);
						}
						else if (Building.BuildState == BuildState.Building) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_in_construction"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
						else if (Building.Level <= 0) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_not_built"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
					});
				}
				else if (building.Id == BuildingId.ArmyAcademy) {
					UIButton _uiButton = trainingButton = gameObject.AddComponent<UIButton>();
					_uiButton.tweenTarget = image.gameObject;
					EventDelegate.Add(_uiButton.onClick, delegate() {
						if (Building.Level > 0 && Building.BuildState != BuildState.Building) {
							UISystem.Instance.armyAcademyUI.SetPageVisible(true);
						}
						else if (Building.BuildState == BuildState.Building) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_in_construction"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
						else if (Building.Level <= 0) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_not_built"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
					});
				}
				else if (building.Id == BuildingId.Altar) {
					UIButton _uiButton = trainingButton = gameObject.AddComponent<UIButton>();
					_uiButton.tweenTarget = image.gameObject;
					EventDelegate.Add(_uiButton.onClick, delegate() {
						if (Building.Level > 0 && Building.BuildState != BuildState.Building) {
							UISystem.Instance.altarUI.SetPageVisible(true);
						}
						else if (Building.BuildState == BuildState.Building) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_in_construction"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
						else if (Building.Level <= 0) {
							UISystem.ShowDialog (LocalizationTool.GetText ("unavailable_not_built"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
						}
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Heroes whose Event_LevelChanged currently points at OnHeroLevelUp, kept so HeroChanged can
	/// unhook exactly those before hooking the current roster.
	/// </summary>
	private List<Hero> heroForEventList = new List<Hero>();
	/// <summary>
	/// Button added by the setter for the four page-opening building ids; it is destroyed when
	/// another building is assigned.
	/// </summary>
	private UIButton trainingButton;

	private void Start()
	{
		// MakePixelPerfect runs again in the callback so the image is sized from the sprite once
		// the provided atlas is on it.
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, gameObject, dynamicSprites, delegate(){
			image.MakePixelPerfect();
		});
	}

	private void SetHammerVisible(bool visible)
	{
		hammerRot.SetActive(visible);
	}

	public void Refresh()
	{
		// MakePixelPerfect resizes the widget to the sprite's native size, so it has to follow the
		// sprite name change.
		image.spriteName = building.BuildingData.Image;
		image.MakePixelPerfect();
		RefreshBuildingName();
		UpdateDescription();
		
		// The hammer marks a building under construction (BuildState Building).
		if (building.BuildState == BuildState.Building) {
			SetHammerVisible(true);
		}
		else {
			SetHammerVisible(false);
		}
	}

	private void RefreshBuildingName()
	{
		string nameString = null;
		StringBuilder nameBuilder = new StringBuilder();
		// Each element of NameText goes on its own line, giving a vertical title: a two-character
		// name AB becomes A, newline, B, newline.
		for (int i = 0; i < building.NameText.Length; i++) {
			nameBuilder.Append(building.NameText[i]);
			nameBuilder.Append('\n');
		}
		nameString = nameBuilder.ToString();
		// Level 0 shows only the name; otherwise the localized level_ pattern is filled with the
		// level as {0} and appended after a space.
		if (building.Level == 0) {
			titleLabel.text = nameString;
		}
		else {
			titleLabel.text = string.Format("{0} {1}", nameString, string.Format(LocalizationTool.GetText("level_"), building.Level));
		}
	}

	/// <summary>
	/// Only the hammer changes when construction starts; name and description wait for the level
	/// change.
	/// </summary>
	private void BuildingBuildStart(Building building)
	{
		SetHammerVisible(true);
	}

	/// <summary>
	/// A level change hides the hammer and redraws the level-dependent name and description; the
	/// sprite is left as it is.
	/// </summary>
	private void BuildingLevelChanged(Building building)
	{
		SetHammerVisible(false);
		RefreshBuildingName();
		UpdateDescription();
	}
	//Building Item need to listen to the Vip Level change event
	private void Vipchanged()
	{
		UpdateDescription();
	}

	/// <summary>
	/// Runs when the building's hero roster changes: the description is redrawn, every previously
	/// hooked hero is unhooked and the list cleared, then each current hero is hooked and recorded,
	/// so a hero that left stops triggering updates and none is hooked twice.
	/// </summary>
	private void HeroChanged(Hero whichHero)
	{
		UpdateDescription();
		for(int i=0; i<heroForEventList.Count; i++)
		{
			heroForEventList[i].Event_LevelChanged-=OnHeroLevelUp;
		}
		heroForEventList.Clear();

		for(int i=0; i<Building.Heros.Count; i++)
		{
			Building.Heros[i].Event_LevelChanged+=OnHeroLevelUp;
			heroForEventList.Add(Building.Heros[i]);
		}
	}

	public void LevelUpAnimation()
	{
		buildingLevelUpVFX.Play();
	}
	
	/// <summary>
	/// Fills Building.DescriptionText with arguments chosen by building type, then by
	/// BuildingLevelData.Effect, then by building id, and the first match wins, so the id branches
	/// run only when Effect is none of 1 to 6. Each bonus branch sums EffectValue1 and EffectValue2
	/// of unlocked skills whose Effect1 or Effect2 equals a branch-specific code, taken only from
	/// heroes whose skillImpactedBuildingIdList holds that building id's hash code. The text must
	/// not use more placeholders than the arguments passed, or string.Format throws.
	/// </summary>
	private void UpdateDescription()
	{
		string str = string.Empty ;
		// Function buildings get three empty strings, so placeholders {0} to {2} render blank.
		if (Building.BuildingData.Type == BuildingType.function)
		{
			str = string.Format(Building.DescriptionText , string.Empty , string.Empty , string.Empty);
		}
		else
		if (Building.BuildingLevelData.Effect == 2)
		{
			// Both matching slots of one skill count, so a skill with Effect1 and Effect2 both at
			// 25 adds both values.
			int extraPeople = 0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.House).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==25)
							{
								extraPeople+=System.Convert.ToInt32(heroSkill.skillData.EffectValue1);
							}
							if(heroSkill.skillData.Effect2 ==25)
							{
								extraPeople+=System.Convert.ToInt32(heroSkill.skillData.EffectValue2);
							}
						}
					}
				}
			}

			// Slot {0} is the global population limit, {1} is 1 plus the VIP level's PeoplePlus
			// (0.2 gives 1.2), and {2} is a coloured bonus only when it is positive, e.g.
			// extraPeople 5 gives ([6699fa]+5[-]) in NGUI colour tags.
			str = string.Format(Building.DescriptionText, GameSystem.TotalPopulationLimit, 1+ DataManager.GetVipData( Player.Vip ).PeoplePlus , extraPeople<=0 ? string.Empty : string.Format("([6699fa]+{0}[-])",extraPeople));
		}
		else
		if (Building.BuildingLevelData.Effect == 5)
		{
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.MedicalHouse).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==26)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==26)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			// Unbuilt levels get empty slots; built ones show EffectValue as a whole percent, e.g.
			// 0.15 becomes 15%, and a hero bonus of 0.05 adds ([6699fa]+5%[-]), since {0:0} rounds
			// to no decimals.
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText , 
				                    string.Format("{0:0}%" , Building.BuildingLevelData.EffectValue * 100) , 
				                    tempExtraEffectValue>0 ? string.Format("([6699fa]+{0:0}%[-])",tempExtraEffectValue*100) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty , string.Empty );
			}
			
		}
		else
		if (Building.BuildingLevelData.Effect == 3)
		{
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.Tower).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==36)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==36)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			// Same percent formatting as the Effect 5 branch, using skill code 36 and the Tower
			// id.
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText ,
				                    string.Format("{0:0}%" , Building.BuildingLevelData.EffectValue * 100) , 
				                    tempExtraEffectValue>0 ? string.Format("([6699fa]+{0:0}%[-])",tempExtraEffectValue*100) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty , string.Empty );
			}
		}
		else
		if (Building.BuildingLevelData.Effect == 4)
		{
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.Wall).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==37)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==37)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText , 
				                string.Format("{0:0}%" , Building.BuildingLevelData.EffectValue * 100) , 
				                    tempExtraEffectValue>0 ? string.Format("([6699fa]+{0:0}%[-])",tempExtraEffectValue*100) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty , string.Empty );
			}
		}
		else if (Building.BuildingLevelData.Effect == 1)
		{
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.StoreHouse).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==35)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==35)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			// Unlike the percent branches, EffectValue is printed as is and the hero bonus is a
			// fraction of it: EffectValue 1000 with a bonus of 0.1 shows 1000 and
			// ([6699fa]+100[-]).
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText , 
				                Building.BuildingLevelData.EffectValue ,
				                    tempExtraEffectValue>0 ? string.Format("([6699fa]+{0:0}[-])",tempExtraEffectValue*Building.BuildingLevelData.EffectValue) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty , string.Empty );
			}
		}
		else if (Building.BuildingLevelData.Effect == 6)
		{
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.PostHouse).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==40)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==40)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			// Percent formatting again, using skill code 40 and the PostHouse id.
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText , 
				                string.Format("{0:0}%" , Building.BuildingLevelData.EffectValue* 100) ,  
				                    tempExtraEffectValue>0 ? string.Format("([6699fa]+{0:0}%[-])",tempExtraEffectValue*100) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty , string.Empty );
			}
		}
		else if (Building.Id == BuildingId.ArmyTrainHouse)
		{
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.ArmyTrainHouse).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==38)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==38)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			// Training buildings pass a single argument: the localized reduce_training_consuming_
			// text holding the bonus as a coloured percent (0.1 gives 10%), or an empty string
			// when there is no bonus or the building is unbuilt.
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText , 
				                    tempExtraEffectValue>0 ? string.Format( LocalizationTool.GetText("reduce_training_consuming_") ,string.Format("[6699fa]{0:0}%[-]",tempExtraEffectValue*100)) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty );
			}
		}
		else if (Building.Id == BuildingId.HeroTrainHouse)
		{
			// Same single-argument form, using skill code 39 and the HeroTrainHouse id.
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.HeroTrainHouse).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==39)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==39)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText , 
				                    tempExtraEffectValue>0 ? string.Format( LocalizationTool.GetText("reduce_training_consuming_") ,string.Format("[6699fa]{0:0}%[-]",tempExtraEffectValue*100)) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty );
			}
		}
		else if (Building.Id == BuildingId.ArmyAcademy)
		{
			// Same single-argument form, using skill code 71 and the ArmyAcademy id.
			float tempExtraEffectValue =0 ;
			for(int i=0;i<Building.Heros.Count;i++)
			{
				if(Building.Heros[i].skillImpactedBuildingIdList.Contains((BuildingId.ArmyAcademy).GetHashCode()))
				{
					for(int j=0;j<Building.Heros[i].heroSkillList.Count;j++){
						HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
						if(!heroSkill.IsLocked)
						{
							if(heroSkill.skillData.Effect1 ==71)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue1;	
							}
							if(heroSkill.skillData.Effect2 ==71)
							{
								tempExtraEffectValue+=heroSkill.skillData.EffectValue2;	
							}
						}
					}
				}
			}
			if(Building.Level>0)
			{
				str = string.Format(Building.DescriptionText , 
				                    tempExtraEffectValue>0 ? string.Format( LocalizationTool.GetText("reduce_training_consuming_") ,string.Format("[6699fa]{0:0}%[-]",tempExtraEffectValue*100)) : string.Empty );
			}
			else
			{
				str = string.Format(Building.DescriptionText , string.Empty );
			}
		}
		else
		{
			// Any other building gets three empty strings, as function buildings do.
			str = string.Format(Building.DescriptionText , string.Empty , string.Empty , string.Empty);
		}
		

		descriptionLabel.text = str;
	}

	/// <summary>
	/// Raised by heroes hooked in HeroChanged; the description is recomputed because its bonus sums
	/// read those heroes' skills.
	/// </summary>
	private void OnHeroLevelUp( Hero whichHero )
	{
		UpdateDescription();
	}

	private void OnImpactChanged()
	{
		UpdateDescription();
	}
}
