/*
 * Shows a profile page for either one player or one family, and runs the actions the local player
 * can take from it. EnterMeWithPlayerInfoTypeAndPlayerId and EnterMeWithFamilyId do the same steps
 * in order: reset the shared mPlayerInfo or mFamilyInfo, show the page, play the scroll-open
 * tween, then either request data from NetworkManager or render at once. The network callbacks
 * parse the reply, fade the content in once, and fill every label through UpdateAllPlayerInfo or
 * UpdateAllFamilyInfo. Button handlers confirm through dialogs and send kick, appoint, transfer,
 * boot-out, formation or head-icon requests, and their callbacks update local state and related
 * pages. Closing plays the rollers in reverse, and the page hides only when that tween finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using SimpleJson;
using System;

public class PlayerInfoUI : BaseUI
{
	public HeadIconForScaleItem playerHeadIconItem;
	public UILabel playerNameLabel, playerFamilyLabel, locationLabel, cityNameLabel, cityLevelLabel, populationLabel, subCityCountLabel, buildingRankLabel, buildingLabel, herosRankLabel, herosLabel, fightingRankLabel, fightingLabel, positionLabel, vipLabel, uidLabel;

	public FamilyIconContent familyIconContent;
	public UILabel familyNameLabel, familyDeclarationLabel,
	               familyOwnerNameLabel, familyLevelLabel, familyMemberCountLabel, familyCityCountLabel,
	               familyBuildingRankLabel, familyBuildingLabel,
	               familyHerosRankLabel, familyHerosLabel,
	               familyFightingRankLabel, familyFightingLabel,
	               familyIdLabel;

	public TweenPosition rollerUp, rollerDown;
	public GameObject playerContent;
	public UIPanel playerContentPanel;
	public TweenAlpha playerContentTween;

	public GameObject familyContent;
	public UIPanel familyContentPanel;
	public TweenAlpha familyContentTween;

	public GameObject bootOutButton;
	public GameObject settingButton;
	public GameObject noticeButton;
	public GameObject shareButton;
	public GameObject pkButton;
	public GameObject changeIconButton;
	public GameObject kickFamilyMemberButton;
	public GameObject familyAppointButton;
	public UILabel familyAppointButtonLabel;
	public GameObject vipInfoButton;
	public GameObject transferFamilyOwnerButton;
	public GameObject chatToHimButton;

	public SettingContent settingContent;

	/// <summary>
	/// A single instance is reused for every opening of the page, and the entry methods and
	/// callbacks call Reset before filling it, so fields from a previously viewed player do not
	/// carry over.
	/// </summary>
	private PlayerInfo mPlayerInfo = new PlayerInfo();
	private FamilyInfo mFamilyInfo = new FamilyInfo();
	/// <summary>
	/// This is set on each player entry and is non-null only when the page was opened for a vassal
	/// city. The boot-out confirmation reads it.
	/// </summary>
	private Vassal currentVassal = null;

	/// <summary>
	/// This holds the requested icon id between ChangeMyIcon and its callback, because the reply
	/// itself is not read for the id.
	/// </summary>
	private int myHeadIconId;
	private float scale;
	/// <summary>
	/// SetPageVisible sets this to true on both show and hide, and FadeInContentPanel clears it. As
	/// a result only the first refresh after opening plays the fade tween.
	/// </summary>
	private bool mCanFadeIn = true;
	/// <summary>
	/// Picks which content tween FadeInContentPanel plays: true after a player entry, false after a
	/// family entry.
	/// </summary>
	private bool mShowPlayerInfo = true;
	/// <summary>
	/// The PK source given at player entry. ViewFormationCallback copies it into preBattleUI and
	/// uses it to choose which pages to hide.
	/// </summary>
	private PKType fromWhere;

	/// <summary>
	/// Registers the page with UISystem, hides it, and snaps the rollers to their closed positions
	/// so the first open animates from closed.
	/// </summary>
	private void Start()
	{
		UISystem.Instance.playerInfoUI = this;
		this.pageGameObject.SetActive(false);
		this.ScrollAnimationInit();
	}

	/// <summary>
	/// Subscribes to family dismissal and quit so the kick button hides if the local player leaves
	/// their family. Both panels start transparent until a fade-in.
	/// </summary>
	public void Init()
	{
		Player.Instance.Event_FamilyDismissed += PlayerFamilyDismissedOrQuited;
		Player.Instance.Event_FamilyQuited += PlayerFamilyDismissedOrQuited;

		this.playerContentPanel.alpha = 0;
		this.familyContentPanel.alpha = 0;

		// When the page leaves the UI queue, the settings sub-panel is closed so it does not stay
		// open over other pages.
		Event_QuitQueue += delegate(BaseUI a) {
			settingContent.SetPageVisible(false);
		};
	}

	/// <summary>
	/// Both branches rearm the one-time fade. Hiding also closes settings and rewinds the rollers,
	/// so the next open starts from the closed pose.
	/// </summary>
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);

		if (visible)
		{
			SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_page_1);
			mCanFadeIn = true;
		}
		else
		{
			settingContent.SetPageVisible(false);
			mCanFadeIn = true;

			ResetScrollOpenAnimationToStart();
		}
	}

	#region Button Callback
	/// <summary>
	/// Does not hide the page directly. ScrollCloseAnimation hides it once the reverse tween
	/// completes.
	/// </summary>
	public void ButtonCloseOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.ScrollCloseAnimation();
	}

	public void ButtonBootOutOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.ShowDialog(LocalizationTool.GetText("boot_out_confirm"), null, ConfirmStyle.YesNo, XiaoChanStyle.naughty, this.BootOutCityCallback);
	}

	/// <summary>
	/// The page closes on any confirmation, but the boot-out request is sent only when a vassal was
	/// given at entry.
	/// </summary>
	private void BootOutCityCallback(bool confirmed)
	{
		if (confirmed)
		{
			if (currentVassal != null)
			{
				// Copies the field into a local so the lambda keeps the vassal that was current
				// when the request was sent, even if a later entry overwrites currentVassal.
				Vassal vassal = currentVassal;
				NetworkManager.BootOutSubCity(mPlayerInfo.playerId, vassal.tBid, data => this.BootOutSubCityCallback(data, vassal));
			}

			ButtonCloseOnClick();
		}
	}

	public void ButtonSettingOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		settingContent.SetPageVisible(true);
	}

	public void ButtonNoticeOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.Instance.noticeUI.Show(true, false);
	}

	public void ButtonChangeHeadIconOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		UISystem.Instance.headIconChoosingUI.EnterMeFromHeadIconChoosing();
	}

	/// <summary>
	/// The formation request is sent only when CheckHasArmy(false) passes. Its reply starts the PK
	/// flow in ViewFormationCallback.
	/// </summary>
	public void ButtonPKOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		if (GameSystem.Instance.CheckHasArmy(false))
		{
			NetworkManager.ViewFormation(mPlayerInfo.playerId, ViewFormationCallback);
		}
	}

	public void ButtonKickFamilyMemberOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		UISystem.ShowDialog(
			LocalizationTool.GetText("confirm_kick_family_member"),
			null,
			ConfirmStyle.YesNo,
			XiaoChanStyle.naughty,
			delegate(bool result) {
				if (result)
				{
					NetworkManager.KickMember(mPlayerInfo.playerId, KickMemberFinish);
				}
			});
	}

	/// <summary>
	/// Only a success code has an effect. Other codes are just logged. The family page is refreshed
	/// by showing it again, and only if it is currently active.
	/// </summary>
	public void KickMemberFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("KickMemberFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			UISystem.ShowDialog(
				LocalizationTool.GetText("kick_family_member_success"),
				null,
				ConfirmStyle.NoButton,
				XiaoChanStyle.naughty
				);
			if (UISystem.Instance.familyUI.pageGameObject.activeInHierarchy)
				UISystem.Instance.familyUI.SetPageVisible(true);
		}
	}

	/// <summary>
	/// Toggles the viewed player's role as stored in mPlayerInfo: Member is appointed ViceOwner,
	/// and ViceOwner goes back to Member. Any other role sends no request.
	/// </summary>
	public void ButtonFamilyAppointOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		UISystem.ShowDialog(
			LocalizationTool.GetText("confirm_family_appoint"),
			null,
			ConfirmStyle.YesNo,
			XiaoChanStyle.normal,
			delegate(bool result) {
				if (result)
				{
					if (mPlayerInfo.familyRole == FamilyRole.Member)
					{
						NetworkManager.FamilyAppoint(mPlayerInfo.playerId, FamilyRole.ViceOwner, FamilyAppointFinish);
					}
					else if (mPlayerInfo.familyRole == FamilyRole.ViceOwner)
					{
						NetworkManager.FamilyAppoint(mPlayerInfo.playerId, FamilyRole.Member, FamilyAppointFinish);
					}
				}
			}
		);
	}

	public void ButtonFamilyTransferFamilyOwnerOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		UISystem.ShowDialog(
			LocalizationTool.GetText("confirm_transfer_family_owner"),
			null,
			ConfirmStyle.YesNo,
			XiaoChanStyle.normal,
			delegate(bool result) {
				if (result)
				{
					NetworkManager.FamilyAppoint(mPlayerInfo.playerId, FamilyRole.Owner, FamilyTransferFamilyOwnerFinish);
				}
			}
			);
	}

	/// <summary>
	/// On success the local copy of the role is flipped to match the request, and the button label
	/// is switched to the next action. For example, Member becomes ViceOwner and the label key
	/// becomes "appoint_family_member". The page then closes.
	/// </summary>
	private void FamilyAppointFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("FamilyAppointFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			UISystem.ShowDialog(
				LocalizationTool.GetText("family_appoint_success"),
				null,
				ConfirmStyle.NoButton,
				XiaoChanStyle.normal
				);

			if (UISystem.Instance.familyUI.pageGameObject.activeInHierarchy)
				UISystem.Instance.familyUI.SetPageVisible(true);

			if (mPlayerInfo.familyRole == FamilyRole.ViceOwner)
			{
				mPlayerInfo.familyRole = FamilyRole.Member;
				this.familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_vice_owner");
			}
			else if (mPlayerInfo.familyRole == FamilyRole.Member)
			{
				mPlayerInfo.familyRole = FamilyRole.ViceOwner;
				this.familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_member");
			}
			ButtonCloseOnClick();
		}
	}

	/// <summary>
	/// On success the viewed player is marked Owner and, if the local player has a family, the
	/// local player drops to Member. Unlike appointing, this callback leaves the page open.
	/// </summary>
	private void FamilyTransferFamilyOwnerFinish(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("FamilyTransferFamilyOwnerFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			UISystem.ShowDialog(
				LocalizationTool.GetText("family_transfer_success"),
				null,
				ConfirmStyle.NoButton,
				XiaoChanStyle.normal
				);

			mPlayerInfo.familyRole = FamilyRole.Owner;
			if (Player.Family != null)
				Player.FamilyRole = FamilyRole.Member;

			if (UISystem.Instance.familyUI.pageGameObject.activeInHierarchy)
				UISystem.Instance.familyUI.SetPageVisible(true);
		}
	}

	/// <summary>
	/// Sets up a PK battle against the viewed player. The opponent's heroes and armies go to
	/// battleUI with false as the first argument, this page and the source pages are hidden, and
	/// the battlefield is prepared with the local player's icon and name first, then the
	/// opponent's.
	/// </summary>
	public void ViewFormationCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("ViewFormationCallback --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			UISystem.Instance.preBattleUI.BattleType = BattleType.PK;
			// PkType must be set before the branch below, because the branch reads it back from
			// preBattleUI.
			UISystem.Instance.preBattleUI.PkType = this.fromWhere;

			JsonArray heros = data["heros"] as JsonArray;
			JsonArray armys = data["armys"] as JsonArray;
			UISystem.Instance.battleUI.AddHeroAndArmyDatas(false, heros, armys);

			this.SetPageVisible(false);

			// A PK started from ranking hides ranking and city. Every other source hides family
			// and city.
			if (UISystem.Instance.preBattleUI.PkType == PKType.FromRanking)
			{
				UISystem.Instance.rankingUI.SetPageVisible(false);
				UISystem.Instance.cityUI.SetPageVisible(false);
			}
			else
			{
				UISystem.Instance.familyUI.SetPageVisible(false);
				UISystem.Instance.cityUI.SetPageVisible(false);
			}

			UISystem.Instance.battleUI.BattleFieldPrepare(mPlayerInfo.playerId, Player.HeadIconId, mPlayerInfo.playerIconId, Player.PlayerName, mPlayerInfo.playerName);
		}
	}
	#endregion

	#region External
	/// <summary>
	/// The steps run in order: switch to player content, show the page (which rewinds the rollers
	/// and rearms the fade), then reset mPlayerInfo before requesting. A playerId of 0 means an
	/// NPC. No request is sent, the name and level come from the vassal if one is given, and the
	/// page renders immediately.
	/// </summary>
	public void EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType type, int playerId, PKType from, Vassal pVassal = null)
	{
		this.familyContentPanel.alpha = 0;

		this.playerContent.gameObject.SetActive(true);
		this.familyContent.gameObject.SetActive(false);
		mShowPlayerInfo = true;

		this.SetPageVisible(true);

		currentVassal = pVassal;
		this.fromWhere = from;

		this.playerContentPanel.alpha = 0;
		mPlayerInfo.Reset();
		if (playerId != 0)
		{
			// The chat button is enabled for any real player here. The mine case, and later
			// GetPlayerInfoCallback for members of the local player's family, may turn it off
			// again.
			chatToHimButton.SetActive(true);
			NetworkManager.GetPlayerInfo(playerId, 0, GetPlayerInfoCallback);
		}
		else
		{
			mPlayerInfo.isNPC = true;

			if (pVassal != null)
			{
				mPlayerInfo.playerName = pVassal.playerName;
				mPlayerInfo.cityLevel = pVassal.currrentLevel;
			}

			FadeInContentPanel();
			UpdateAllPlayerInfo();

			chatToHimButton.SetActive(false);
		}

		ScrollOpenAnimation();

		// Every action button and the uid and family labels are hidden first, so the switch below
		// only has to enable what the given type allows.
		bootOutButton.SetActive(false);
		settingButton.SetActive(false);
		noticeButton.SetActive(false);
		shareButton.SetActive(false);
		pkButton.SetActive(false);
		vipInfoButton.SetActive(false);
		changeIconButton.SetActive(false);
		kickFamilyMemberButton.SetActive(false);
		familyAppointButton.SetActive(false);
		transferFamilyOwnerButton.SetActive(false);
		uidLabel.gameObject.SetActive(false);
		playerFamilyLabel.gameObject.SetActive(false);

		switch (type)
		{
			case PlayerInfoType.mine:
				chatToHimButton.SetActive(false);
				vipInfoButton.SetActive(true);
				settingButton.SetActive(true);
				// The share button appears only when ENABLE_WX_SHARE is above zero and the channel
				// differs from the listed one. Otherwise the notice button fills that slot.
				if (Constant.ENABLE_WX_SHARE > 0 && AndroidInterfaces.CallGetChannel() != "lormevel-android")
				{
					shareButton.SetActive(true);
				}
				else
				{
					noticeButton.SetActive(true);
				}
				kickFamilyMemberButton.SetActive(false);
				changeIconButton.SetActive(true);
				uidLabel.gameObject.SetActive(true);
				uidLabel.text = "UID: " + Player.UID;
				break;
			case PlayerInfoType.subCity:
				kickFamilyMemberButton.SetActive(false);
				playerFamilyLabel.gameObject.SetActive(true);
				bootOutButton.SetActive(true);
				break;
			case PlayerInfoType.rankInfo:
			case PlayerInfoType.familyEnemy:
				playerFamilyLabel.gameObject.SetActive(true);
				break;
			// Management buttons appear only when the local player's family contains this player
			// and the page was opened from the family page. The PK button is shown for the family
			// type in every case.
			case PlayerInfoType.family:
				if (Player.FamilyId > 0 && Player.Family != null && Player.Family.ContainsPlayer(playerId) && from == PKType.FromFamily)
				{
					if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.kickMember))
						kickFamilyMemberButton.SetActive(true);
					else
						kickFamilyMemberButton.SetActive(false);
				
					// The appoint label shows the opposite of the member's current role: Member
					// offers vice owner, and ViceOwner offers member. Other roles hide the appoint
					// button. The transfer button shows whenever the member is found and the
					// appoint permission holds.
					if (UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.appoint))
					{
						if (Player.Family != null)
						{
							FamilyMember member = Player.Family.MemberList.Find(delegate(FamilyMember a) {
								return a.uid == playerId;
							});
							
							if (member != null)
							{
								if (member.role == FamilyRole.Member)
								{
									familyAppointButton.SetActive(true);
									familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_vice_owner");
								}
								else if (member.role == FamilyRole.ViceOwner)
								{
									familyAppointButton.SetActive(true);
									familyAppointButtonLabel.text = LocalizationTool.GetText("appoint_family_member");
								}
								else
								{
									familyAppointButton.SetActive(false);
								}

								transferFamilyOwnerButton.SetActive(true);
							}
							else
							{
								familyAppointButton.SetActive(false);
							}
						}
					}
					else
					{
						familyAppointButton.SetActive(false);
					}
				}
				else
				{
					kickFamilyMemberButton.SetActive(false);
					familyAppointButton.SetActive(false);
				}

				pkButton.SetActive(true);
				break;
			case PlayerInfoType.upperCity:

				break;
		}
	}

	/// <summary>
	/// Mirrors the player entry for a family. A familyId of 0 skips the request and renders
	/// whatever the reset mFamilyInfo holds.
	/// </summary>
	public void EnterMeWithFamilyId(int familyId)
	{
		this.playerContentPanel.alpha = 0;
		this.playerContent.gameObject.SetActive(false);
		this.familyContent.gameObject.SetActive(true);
		mShowPlayerInfo = false;
		this.SetPageVisible(true);

		this.familyContentPanel.alpha = 0;
		mFamilyInfo.Reset();
		if (familyId != 0)
		{
			NetworkManager.GetRankingFamilyInfo(familyId, GetRankingFamilyInfoCallback);
		}
		else
		{
			UpdateAllFamilyInfo();
		}
		ScrollOpenAnimation();
	}

	public void PlayerFamilyDismissedOrQuited()
	{
		kickFamilyMemberButton.SetActive(false);
	}
	#endregion

	#region Private
	/// <summary>
	/// Rewinds first so that a close interrupted midway does not shift the start. The open then
	/// plays forward with ease-out over 0.4 seconds.
	/// </summary>
	private void ScrollOpenAnimation()
	{
		ResetScrollOpenAnimationToStart();

		rollerUp.method = UITweener.Method.EaseOut;
		rollerDown.method = UITweener.Method.EaseOut;
		rollerUp.duration = 0.4f;
		rollerDown.duration = 0.4f;

		rollerUp.PlayForward();
		rollerDown.PlayForward();
	}

	/// <summary>
	/// PlayForward sets the tween direction forward, so ResetToBeginning rewinds to the from end
	/// even after a reverse close. Position is also assigned directly so the rollers snap at once.
	/// Both panels go transparent until the next fade-in.
	/// </summary>
	private void ResetScrollOpenAnimationToStart()
	{
		rollerUp.PlayForward();
		rollerDown.PlayForward();
		rollerUp.ResetToBeginning();
		rollerDown.ResetToBeginning();

		rollerUp.transform.localPosition = rollerUp.from;
		rollerDown.transform.localPosition = rollerDown.from;

		this.playerContentPanel.alpha = 0;
		this.familyContentPanel.alpha = 0;
		familyContentPanel.Invalidate(true);
	}

	IEnumerator RefreshContentPanelDelay()
	{
		yield return 0;
		this.playerContent.GetComponent<UIPanel>().alpha = 1;
		this.playerContent.GetComponent<UIPanel>().Invalidate(true);
		this.familyContent.GetComponent<UIPanel>().alpha = 1;
		this.familyContent.GetComponent<UIPanel>().Invalidate(true);
	}

	/// <summary>
	/// The close is faster than the open: 0.2 seconds, linear, in reverse. onFinished is cleared
	/// and the hide is added as one-shot, so it runs once per close and not when a later open
	/// finishes playing forward.
	/// </summary>
	private void ScrollCloseAnimation()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_page_2);

		rollerUp.duration = 0.2f;
		rollerDown.duration = 0.2f;
		rollerUp.method = UITweener.Method.Linear;
		rollerDown.method = UITweener.Method.Linear;

		rollerUp.PlayReverse();
		rollerDown.PlayReverse();

		rollerUp.onFinished.Clear();
		EventDelegate.Add(rollerUp.onFinished, OnScrollAnimationFinish, true);
	}

	private void OnScrollAnimationFinish()
	{
		this.SetPageVisible(false);
	}

	private void ScrollAnimationInit()
	{
		ResetScrollOpenAnimationToStart();
	}

	/// <summary>
	/// Both panels are zeroed, but only the one matching mShowPlayerInfo is tweened in. Later calls
	/// return early until SetPageVisible rearms the flag.
	/// </summary>
	private void FadeInContentPanel()
	{
		if (!mCanFadeIn)
		{
			return;
		}

		this.playerContentPanel.alpha = 0;
		this.familyContentPanel.alpha = 0;

		if (mShowPlayerInfo)
		{
			playerContentTween.ResetToBeginning();
			playerContentTween.PlayForward();
		}
		else
		{
			familyContentTween.ResetToBeginning();
			familyContentTween.PlayForward();
		}
		mCanFadeIn = false; // 请求后第一次刷新该界面时需要淡入效果，后面的刷新则不需要
	}

	/// <summary>
	/// Location, population and sub-city count need a non-zero area and a non-NPC player; otherwise
	/// each shows "???". The name and level labels are always built from cityLevel. For example, a
	/// cityLevel of 3 looks up "city_level_name_3".
	/// </summary>
	private void UpdatePlayerCityInfo()
	{
		if (mPlayerInfo.cityAreaId != 0 && !mPlayerInfo.isNPC)
		{
			NPCCityData npcCityData = DataManager.GetNPCCityData(mPlayerInfo.cityAreaId);
			locationLabel.text = LocalizationTool.GetText("state_" + npcCityData.State) + LocalizationTool.GetText("npc_city_name_" + mPlayerInfo.cityAreaId);
			populationLabel.text = mPlayerInfo.population.ToString();
			subCityCountLabel.text = mPlayerInfo.subCityCount.ToString();
		}
		else
		{
			locationLabel.text = "???";
			populationLabel.text = "???";
			subCityCountLabel.text = "???";
		}

		cityNameLabel.text = mPlayerInfo.playerName + LocalizationTool.GetText("city_details_level_class_" + mPlayerInfo.cityLevel);
		cityLevelLabel.text = LocalizationTool.GetText("city_level_name_" + mPlayerInfo.cityLevel);
	}

	/// <summary>
	/// NPCs show "???" for every field. For real players, a rank of 0 or below shows "???" while
	/// the value beside it is still printed.
	/// </summary>
	private void UpdatePlayerRankInfo()
	{
		if (!mPlayerInfo.isNPC)
		{
			if (mPlayerInfo.buildingRank > 0)
			{
				buildingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mPlayerInfo.buildingRank);
			}
			else
			{
				buildingRankLabel.text = "???";
			}
			buildingLabel.text = mPlayerInfo.buildingValue.ToString();

			if (mPlayerInfo.herosRank > 0)
			{
				herosRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mPlayerInfo.herosRank);
			}
			else
			{
				herosRankLabel.text = "???";
			}
			herosLabel.text = mPlayerInfo.herosValue.ToString();

			if (mPlayerInfo.fightingRank > 0)
			{
				fightingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mPlayerInfo.fightingRank);
			}
			else
			{
				fightingRankLabel.text = "???";
			}
			fightingLabel.text = mPlayerInfo.fightingValue.ToString();
		}
		else
		{
			buildingRankLabel.text = "???";
			buildingLabel.text = "???";
			herosRankLabel.text = "???";
			herosLabel.text = "???";
			fightingRankLabel.text = "???";
			fightingLabel.text = "???";
		}
	}
	
	private void UpdatePlayerHeadIcon()
	{
		this.playerHeadIconItem.HeadIconId = this.mPlayerInfo.playerIconId;
	}
	
	private void UpdatePlayerName()
	{
		this.playerNameLabel.text = this.mPlayerInfo.playerName;
	}

	/// <summary>
	/// A family id of 0 or below fills the "player_family_" template with the "null" text instead
	/// of a name.
	/// </summary>
	private void UpdatePlayerFamily()
	{
		if (mPlayerInfo.playerFamilyId <= 0)
		{
			playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), LocalizationTool.GetText("null"));
		}
		else
		{
			playerFamilyLabel.text = string.Format(LocalizationTool.GetText("player_family_"), mPlayerInfo.playerFamilyName);
		}
	}

	/// <summary>
	/// An officer of 0 falls back to a position derived from the city level. Any other officer
	/// value is looked up through TextManager rather than LocalizationTool.
	/// </summary>
	private void UpdatePlayerPosition()
	{
		if (mPlayerInfo.officer == 0)
		{
			positionLabel.text = LocalizationTool.GetText("position_rank_" + mPlayerInfo.cityLevel);
		}
		else
		{
			positionLabel.text = TextManager.GetText("officer_rank_" + mPlayerInfo.officer);
		}
	}

	/// <summary>
	/// The text key comes straight from the vip number; for example, vip 2 gives "vip_rank_2". The
	/// label uses one color when vip is above 0 and another at 0.
	/// </summary>
	private void UpdatePlayerVip()
	{
		vipLabel.text = LocalizationTool.GetText("vip_rank_" + mPlayerInfo.vip);
		if (mPlayerInfo.vip > 0)
		{
			vipLabel.color = new Color(0.909804f, 0.8666667f, 0.94902f);
		}
		else
		{
			vipLabel.color = new Color(0.73333335f, 0.0f, 0.0f);
		}
	}

	private void UpdateFamilyName()
	{
		this.familyNameLabel.text = this.mFamilyInfo.familyName;
	}
	
	private void UpdateFamilyDeclaration()
	{
		this.familyDeclarationLabel.text = this.mFamilyInfo.familyDeclaration;
	}
	
	private void UpdateFamilyBaseInfo()
	{
		familyOwnerNameLabel.text = mFamilyInfo.familyOwner;
		familyLevelLabel.text = mFamilyInfo.familyLevel.ToString();
		// Shown as current over maximum, for example 12 members of 30 gives "12/30".
		familyMemberCountLabel.text = string.Format("{0}/{1}", mFamilyInfo.familyMemberCount, mFamilyInfo.familyMemberMaxCount);
		familyCityCountLabel.text = mFamilyInfo.cityCount.ToString();
	}
	
	private void UpdateFamilyRankingInfo()
	{
		if (mFamilyInfo.buildingRank > 0)
		{
			familyBuildingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mFamilyInfo.buildingRank);
		}
		else
		{
			familyBuildingRankLabel.text = "???";
		}
		familyBuildingLabel.text = mFamilyInfo.buildingValue.ToString();
		
		if (mFamilyInfo.herosRank > 0)
		{
			familyHerosRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mFamilyInfo.herosRank);
		}
		else
		{
			familyHerosRankLabel.text = "???";
		}
		familyHerosLabel.text = mFamilyInfo.herosValue.ToString();
		
		if (mFamilyInfo.fightingRank > 0)
		{
			familyFightingRankLabel.text = string.Format(LocalizationTool.GetText("rank_with_"), mFamilyInfo.fightingRank);
		}
		else
		{
			familyFightingRankLabel.text = "???";
		}
		familyFightingLabel.text = mFamilyInfo.fightingValue.ToString();
	}
	
	private void UpdateFamilyIcon()
	{
		this.familyIconContent.Reset(mFamilyInfo.familyIconId,  mFamilyInfo.familyIconOutlineId, mFamilyInfo.familyIconString);
	}
	
	private void UpdateFamilyId()
	{
		this.familyIdLabel.text = string.Format(LocalizationTool.GetText("family_id_"), mFamilyInfo.familyId);
	}

	/// <summary>
	/// Each step reads only mPlayerInfo, so this can be called again at any time to redraw from the
	/// current data.
	/// </summary>
	public void UpdateAllPlayerInfo()
	{
		UpdatePlayerCityInfo();
		UpdatePlayerRankInfo();
		UpdatePlayerHeadIcon();
		UpdatePlayerName();
		UpdatePlayerPosition();
		UpdatePlayerVip();
		UpdatePlayerFamily();
	}
	
	public void UpdateAllFamilyInfo()
	{
		UpdateFamilyName();
		UpdateFamilyDeclaration();
		UpdateFamilyBaseInfo();
		UpdateFamilyRankingInfo();
		UpdateFamilyIcon();
		UpdateFamilyId();
	}
	#endregion

	#region Network callback
	/// <summary>
	/// Reset runs before Parse so fields absent from the reply do not keep values from the previous
	/// player. The chat button is hidden when the viewed player is someone else in the local
	/// player's family.
	/// </summary>
	public void GetPlayerInfoCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetPlayerInfoCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			mPlayerInfo.Reset();
			mPlayerInfo.Parse(data);
			if (mPlayerInfo.playerId != Player.UID && Player.FamilyId > 0 && mPlayerInfo.playerFamilyId == Player.FamilyId)
			{
				chatToHimButton.SetActive(false);
			}
			// 请求后第一次刷新该界面时要做淡入效果
			FadeInContentPanel();
			UpdateAllPlayerInfo();
		}
	}

	/// <summary>
	/// Fields come from the "info" and "leader" objects. cityCount is optional and otherwise keeps
	/// the value Reset left.
	/// </summary>
	public void GetRankingFamilyInfoCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetRankingFamilyInfoCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			mFamilyInfo.Reset();

			JsonObject info = data["info"] as JsonObject;
			JsonObject leader = data["leader"] as JsonObject;

			mFamilyInfo.familyId = Convert.ToInt32(info["teamid"]);
			mFamilyInfo.familyIconId = Convert.ToInt32(info["icon"]);
			mFamilyInfo.familyIconOutlineId = Convert.ToInt32(info["outline"]);
			mFamilyInfo.familyIconString = Convert.ToString(info["iconStr"]);
			mFamilyInfo.familyName = Convert.ToString(info["name"]);
			mFamilyInfo.familyDeclaration = Convert.ToString(info["slogan"]);
			mFamilyInfo.familyOwner = Convert.ToString(leader["nick"]);
			mFamilyInfo.familyLevel = Convert.ToInt32(info["lv"]);
			mFamilyInfo.familyMemberCount = Convert.ToInt32(info["userNum"]);
			mFamilyInfo.familyMemberMaxCount = Convert.ToInt32(info["maxNum"]);

			if (info.ContainsKey("cityCount"))
			{
				mFamilyInfo.cityCount = Convert.ToInt32(info["cityCount"]);
			}

			// Each rank entry fills one category according to its rtype. Unknown types are
			// ignored, and a category with no entry keeps the value Reset left.
			JsonArray rank = data["rank"] as JsonArray;
			for (int i = 0; i < rank.Count; i++)
			{
				JsonObject one = rank[i] as JsonObject;
				switch (Convert.ToInt32(one["rtype"]))
				{
					case (int)RankingClass.Battle:
						mFamilyInfo.fightingRank = Convert.ToInt32(one["rnow"]);
						mFamilyInfo.fightingValue = Convert.ToInt32(one["rval"]);
						break;
					case (int)RankingClass.Building:
						mFamilyInfo.buildingRank = Convert.ToInt32(one["rnow"]);
						mFamilyInfo.buildingValue = Convert.ToInt32(one["rval"]);
						break;
					case (int)RankingClass.Hero:
						mFamilyInfo.herosRank = Convert.ToInt32(one["rnow"]);
						mFamilyInfo.herosValue = Convert.ToInt32(one["rval"]);
						break;
				}
			}

			// 请求后第一次刷新该界面时要做淡入效果
			FadeInContentPanel();
			UpdateAllFamilyInfo();
		}
	}

	/// <summary>
	/// Non-success codes are only logged, and the vassal list is left unchanged.
	/// </summary>
	public void BootOutSubCityCallback(JsonObject data, Vassal vassal)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("BootOutSubCityCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			// The vassal is the one the request named, so opening the page for another city before
			// the reply arrives does not change it.
			UISystem.Instance.vassalsUI.BootOutVassal(vassal);
		}
	}

	/// <summary>
	/// Acts only when the page shows the local player. The chosen id is kept for the callback.
	/// </summary>
	public void ChangeMyIcon(int headIconId)
	{
		if (mPlayerInfo.playerId == Player.UID)
		{
			myHeadIconId = headIconId;
			NetworkManager.ChangeMyHeadIcon(headIconId, ChangeMyHeadIconCallback);
		}
	}
	
	/// <summary>
	/// On success the new icon is written to both this page's data and the global Player. The icon
	/// is redrawn and the chooser page is closed.
	/// </summary>
	private void ChangeMyHeadIconCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("ChangeMyHeadIconCallback --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK)
		{
			this.mPlayerInfo.playerIconId = myHeadIconId;
			Player.HeadIconId = myHeadIconId;
			this.UpdatePlayerHeadIcon();
			UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
		}
	}
	#endregion

	/// <summary>
	/// Hides this page without the close animation, then opens the vip page.
	/// </summary>
	public void VipInfoOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SetPageVisible(false);
		UISystem.Instance.vipUI.SetPageVisible(true);
	}

	/// <summary>
	/// Sharing goes ahead when either platform interface reports the app installed. The same
	/// localized url, title and description keys go to both share calls. Otherwise a buttonless
	/// notice dialog is shown.
	/// </summary>
	public void ShareWebOnClick()
	{
		Debug.LogWarning(">>> ShareWebOnClick");
		if (AndroidInterfaces.CallIsWXInstalled() || iOSInterfaces.CallIsWXInstalled())
		{
			AndroidInterfaces.CallShareWebpageToWX(LocalizationTool.GetText("share_web_url"), LocalizationTool.GetText("share_web_title"), LocalizationTool.GetText("share_web_description"));
			iOSInterfaces.CallShareWebpageToWX(LocalizationTool.GetText("share_web_url"), LocalizationTool.GetText("share_web_title"), LocalizationTool.GetText("share_web_description"));
		}
		else
		{
			UISystem.ShowDialog(
				LocalizationTool.GetText("wx_not_installed"),
				null,
				ConfirmStyle.NoButton,
				XiaoChanStyle.naughty
				);
		}
	}
	
	/// <summary>
	/// Switches the main UI to the city view, shows the world chat page, then prepares a private
	/// chat using the viewed player's id, platform, name, icon and vip level.
	/// </summary>
	public void ButtonChatToHimOnClick()
	{
		UISystem.Instance.mainUI.ButtonCityOnClick();
		UISystem.Instance.worldChatUI.SetToPageShowState();
		UISystem.Instance.worldChatUI.PrepareChatToPlayer(mPlayerInfo.playerId,
		                                                  mPlayerInfo.platformId,
		                                                  mPlayerInfo.playerName,
		                                                  mPlayerInfo.playerIconId,
		                                                  mPlayerInfo.vip);
	}
}
