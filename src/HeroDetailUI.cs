/// <summary>
/// Shows one page per hero in a horizontally swiped NGUI scroll view, where at most three
/// HeroDetailItem pages are reused across the whole list through a UIWrapContent. SetContent must
/// run before the handlers read heroList. It sizes the item pool, scrolls to the chosen hero's page
/// and arms a two-stage flag; LateUpdate promotes that flag, and the next visible Update then
/// repositions the items around that page. The drag handlers record the start page, spring the view
/// at most one page away, clear that hero's notify flag and update the arrows. Start also builds a
/// pool of ten level-up effects that HeroLevelUpAnimation plays.
/// </summary>
public class HeroDetailUI : BaseUI {
	public UIScrollView scrollView;
	public UIWrapContent wrapContent;
	public UIGrid grid;
	public UnityEngine.Transform recycle;
	
	private System.Collections.Generic.List<Hero> heroList;

	/// <summary>
	/// Pages currently under the wrap content, in order. SetContent keeps their count at the
	/// smaller of the hero count and three.
	/// </summary>
	private System.Collections.Generic.List<HeroDetailItem> heroDetailItemList = new System.Collections.Generic.List<HeroDetailItem>(3);
	/// <summary>
	/// Items taken off the wrap content wait here under the recycle transform, and
	/// AddHeroDetailItem reuses them before it instantiates a new prefab.
	/// </summary>
	private System.Collections.Generic.Queue<HeroDetailItem> recycledHeroDetailItem = new System.Collections.Generic.Queue<HeroDetailItem>(3);
	private UnityEngine.GameObject heroDetailItemPrefab;
	
	/// <summary>
	/// Rounded page index where the current drag began; a finished drag lands at most one page away
	/// from it.
	/// </summary>
	private int dragStartPageIndex;
	private UnityEngine.Vector2 dragStartPos;
	private int targetPageIndex;
	private System.Collections.Generic.List<LevelUpVFX> heroLevelUpVFXList = new System.Collections.Generic.List<LevelUpVFX>();
	public ArrowIndicatorItem arrowIndicatorItem;
	public System.Collections.Generic.List<HeroDetailItem> HeroDetailItemList {
		get {
			return heroDetailItemList;
		}
	}
	public UnityEngine.GameObject effect;
	private UnityEngine.GameObject heroLevelUpVFX;
	private int lastPlayedVFXId;

	
	void Start() {
		UISystem.Instance.heroDetailUI = this;
		pageGameObject.SetActive(false);
		wrapContent.onInitializeItem += OnInitializaItem;
		scrollView.onDragStarted += HandleOnDragStarted;
		scrollView.onDragFinished += HandleOnDragFinished;

		// 加载英雄升级VFX
		{
			heroLevelUpVFX = UnityEngine.Resources.Load("FX/fx_hero_level_up") as UnityEngine.GameObject;
			for (int i = 0; i < 10; ++i) {
				var uiParticle = NGUITools.AddChild(effect, heroLevelUpVFX);
				var levelUpVFX = uiParticle.GetComponent<LevelUpVFX>();
				heroLevelUpVFXList.Add(levelUpVFX);
			}
		}
	}

	public void Init() {
		//加载facebook分享按钮
		if (Constant.ENABLE_FACEBOOK == true) {
			UISystem.AddFacebookShareButton (effect.transform.parent.gameObject, new UnityEngine.Vector3 (-205f, 400f, 0), ButtonFacebookShareOnClick);
		}
	}

		private Hero hero;
		/// <summary>
		/// Item count follows the hero count up to three. For example, five heroes give three items
		/// and two heroes give two, and any surplus items go to the recycle queue.
		/// </summary>
		public void SetContent(System.Collections.Generic.List<Hero> heroList, Hero initHero) {
			this.hero = initHero;
			wrapContent.gameObject.SetActive(true);
			wrapContent.enabled = true;
			scrollView.DisableSpring();
			scrollView.currentMomentum = UnityEngine.Vector3.zero;
			
			initHero.HasNofity = false;
			UISystem.Instance.mainUI.CheckHomeButtonShake();
			
			this.heroList = heroList;
			while(heroList.Count > heroDetailItemList.Count && heroDetailItemList.Count < 3) {
				AddHeroDetailItem();
			}
			while(heroList.Count < heroDetailItemList.Count) {
				RecycleLastHeroDetailItem();
			}
			
			int pageIndex = heroList.IndexOf(initHero);
			UnityEngine.Vector3 pos = scrollView.transform.localPosition;
			// Scrolls so that the initial hero's page is shown. For example, with pageIndex 2 and
			// pos.x 0, the view moves by -1440; only x moves.
			pos.x = -(pageIndex * Constant.SCREEN_WIDTH - UnityEngine.Mathf.Abs(pos.x));
			scrollView.MoveRelative(new UnityEngine.Vector3(pos.x, 0f, 0f));
			// With a single hero the scroll view is disabled below, so the lone item is given its
			// hero here directly.
			if(heroList.Count == 1) {
				heroDetailItemList[0].Hero = initHero;
			}
			
			wrapContent.enabled = true;
			wrapContent.minIndex = 0;
			wrapContent.maxIndex = heroList.Count - 1;
			wrapContent.SortBasedOnScrollMovement();
			wrapContent.WrapContent();
			// Arms the deferred correction. LateUpdate in this frame turns the flag into
			// needToCorrect, and the next Update that finds the page visible calls
			// CorrectHeroItemPosition(lastInitIndex).
			isNeedToCorrect = true;
			
			lastInitIndex = pageIndex;

			scrollView.disableDragIfFits = heroList.Count == 1;
			scrollView.enabled = heroList.Count > 1;

			bool hasPrevious = true, hasNext = true;
			if (pageIndex == 0) {
				hasPrevious = false;
			}

			if (pageIndex == heroList.Count - 1) {
				hasNext = false;
			}

			arrowIndicatorItem.UpdateArrow(hasPrevious, hasNext);
		}
		
		/// <summary>
		/// A reused item is re-parented under the wrap content so it is laid out again. Otherwise
		/// the prefab is loaded once, instantiated and named after the grid's child count.
		/// </summary>
		private void AddHeroDetailItem() {
			HeroDetailItem heroDetailItem = null;
			if(recycledHeroDetailItem.Count > 0) {
				heroDetailItem = recycledHeroDetailItem.Dequeue();
				heroDetailItem.transform.parent = wrapContent.transform;
			} else {
				if(heroDetailItemPrefab == null) {
					heroDetailItemPrefab = UnityEngine.Resources.Load("Prefab/HeroDetailItem") as UnityEngine.GameObject;
				}
				var gameObject = NGUITools.AddChild(wrapContent.gameObject, heroDetailItemPrefab);
				gameObject.name = wrapContent.GetComponent<UIGrid>().GetChildList().Count.ToString();
				heroDetailItem = gameObject.GetComponent<HeroDetailItem>();
			}
			heroDetailItemList.Add(heroDetailItem);
		}
		
		/// <summary>
		/// Re-parenting under recycle removes the item from the wrap content's children, so it is
		/// no longer given pages.
		/// </summary>
		private void RecycleLastHeroDetailItem() {
			HeroDetailItem heroDetailItem = heroDetailItemList[heroDetailItemList.Count - 1];
			heroDetailItemList.RemoveAt(heroDetailItemList.Count - 1);
			recycledHeroDetailItem.Enqueue(heroDetailItem);
			heroDetailItem.transform.parent = recycle;
		}
		
		public void ButtonCloseOnClick() {
			SetPageVisible(false, 0, 0);
		}
		
		/// <summary>
		/// For a positive offset, item i goes to page offset+i, and pages past the last hero wrap
		/// back by the item count. For example, with five heroes, three items and offset 4, item 0
		/// goes to page 4, item 1 to 5-3=2 and item 2 to 6-3=3, so pages 2 to 4 are covered. For an
		/// offset of 0 or less, only the nudge below runs.
		/// </summary>
		private void CorrectHeroItemPosition(int indexOffset) {
			if(indexOffset > 0) {
				for(int i = 0; i < heroDetailItemList.Count; i++) {
					if(indexOffset + i >= heroList.Count) {
						if(indexOffset + i - heroDetailItemList.Count >= 0) {
							UnityEngine.Vector3 pos = heroDetailItemList[i].transform.localPosition;
							int lastIndex = indexOffset + i - heroDetailItemList.Count;
							pos.x = System.Convert.ToSingle(lastIndex * Constant.SCREEN_WIDTH);
							heroDetailItemList[i].transform.localPosition = pos;
							heroDetailItemList[i].gameObject.SetActive(true);
							OnInitializaItem(heroDetailItemList[i].gameObject, 0, lastIndex);
						} else {
							UnityEngine.Vector3 pos = heroDetailItemList[i].transform.localPosition;
							pos.x = System.Convert.ToSingle((indexOffset + i - heroDetailItemList.Count) * Constant.SCREEN_WIDTH);
							heroDetailItemList[i].transform.localPosition = pos;
							heroDetailItemList[i].gameObject.SetActive(true);
						}
						continue;
					}
					UnityEngine.Vector3 pos2 = heroDetailItemList[i].transform.localPosition;
					pos2.x = System.Convert.ToSingle((indexOffset + i) * Constant.SCREEN_WIDTH);
					heroDetailItemList[i].transform.localPosition = pos2;
					heroDetailItemList[i].gameObject.SetActive(true);
					OnInitializaItem(heroDetailItemList[i].gameObject, 0, indexOffset + i);
				}
			}
			// A one-unit move left and then right leaves the view in place but shifts the panel's
			// clip offset twice, so NGUI content tied to clip movement runs again.
			scrollView.MoveRelative(UnityEngine.Vector3.left);
			scrollView.MoveRelative(UnityEngine.Vector3.right);
		}
		
		/// <summary>
		/// Wrap content callback in which realIndex is the hero index. An out-of-range index leaves
		/// the item's content unchanged.
		/// </summary>
		private void OnInitializaItem(UnityEngine.GameObject go, int wrapIndex, int realIndex) {
			if(realIndex >= 0 && realIndex < heroList.Count) {
				HeroDetailItem heroDetailItem = go.GetComponent<HeroDetailItem>();
				heroDetailItem.Hero = heroList[realIndex];

				UISystem.Instance.mainUI.CheckHomeButtonShake();
			}
		}
		
		private void HandleOnDragStarted() {
			// For example, if SCREEN_WIDTH is 720, a clip offset of 1500 gives 2.08, which rounds
			// to page 2.
			dragStartPageIndex = UnityEngine.Mathf.RoundToInt(scrollView.panel.clipOffset.x / Constant.SCREEN_WIDTH);
			dragStartPos = scrollView.panel.clipOffset;
		}
		private void HandleOnDragFinished() {
			// A page change needs two things: a horizontal touch delta above the threshold, and a
			// panel move whose squared distance is over 10. Otherwise the view springs back to the
			// start page.
			if(UnityEngine.Mathf.Abs(UICamera.currentTouch.totalDelta.x) > Constant.HERO_DETAIL_PAGE_SCROLL_THRESHOLD) {
				float sqrMagnitude = (scrollView.panel.clipOffset - dragStartPos).sqrMagnitude;
				if (sqrMagnitude > 10f) {
					float targetPageIndexF = scrollView.panel.clipOffset.x / Constant.SCREEN_WIDTH;
					float delta = targetPageIndexF - dragStartPageIndex;
					// A forward delta above 0.01 pages selects the next page. Anything else,
					// including no net move, selects the previous one, and the clamp keeps the
					// ends in range.
					if(delta > 0.01f) {
						targetPageIndex = dragStartPageIndex + 1;
					} else {
						targetPageIndex = dragStartPageIndex - 1;
					}
					
					targetPageIndex = UnityEngine.Mathf.Clamp(targetPageIndex, 0, heroList.Count - 1);
				} else {
					targetPageIndex = dragStartPageIndex;
				}
			} else {
				targetPageIndex = dragStartPageIndex;
			}
			heroList[targetPageIndex].HasNofity = false;
			// The scroll view's position moves opposite to the clip offset, so adding the excess
			// springs the view onto the target page. For example, with width 720, a clip of 900
			// and target 1 give 180, so a position of -900 springs to -720.
			float offsetDelta = scrollView.panel.clipOffset.x - targetPageIndex * Constant.SCREEN_WIDTH;
			UnityEngine.Vector3 pos = scrollView.transform.localPosition;
			pos.x += offsetDelta;
			SpringPanel.Begin(scrollView.gameObject, pos, 10f);


			bool hasPrevious = true, hasNext = true;
			if (targetPageIndex == 0) {
				hasPrevious = false;
			}
			
			if (targetPageIndex == heroList.Count - 1) {
				hasNext = false;
			}
			arrowIndicatorItem.UpdateArrow(hasPrevious, hasNext);
		}

	/// <summary>
	/// Plays the first idle effect in the pool and records its slot. lastPlayedVFXId changes only
	/// in that case, so repeated calls while all ten are busy keep restarting the same slot.
	/// </summary>
	public void HeroLevelUpAnimation() {

		bool hasAvailableVFX = false;
		for (int i = 0; i < 10; ++i) {
			if (!heroLevelUpVFXList[i].IsPlay) {
				heroLevelUpVFXList[i].PlayAnimation();
				hasAvailableVFX = true;
				lastPlayedVFXId = i;
				break ;
			}
		}

		if (!hasAvailableVFX) {
			// 等待里面最长的时间播放完(因为现在只有一种特效，所以按顺序就是了)
			var nextIndex = lastPlayedVFXId < 9 ? lastPlayedVFXId + 1 : 0;
			heroLevelUpVFXList[nextIndex].PlayAnimation();
		}


	}

//		发现一个奇怪的bug,就是当出兵之后,已经出兵的这个item 和要显示另外一个英雄详情页的item会重叠在一起,如果手动拖动一个页面,下面那个重叠的item就消失了..
//		暂时通过LateUpdate解决  (因为这个问题是由于里面items的展开的时候顺序问题导致的,英雄出于出兵中的时候,最后被展开的一个item有时会展开在后面..)
//		为什么？
//		因为LateUpdate是在所有Update被调用后才调用的⋯⋯
		private bool isNeedToCorrect;
		/// <summary>
		/// Stays set while the page is hidden, so the correction runs once the page is next
		/// visible.
		/// </summary>
		private bool needToCorrect;
		private int lastInitIndex;
		private void LateUpdate(){
			if (isNeedToCorrect)
			{
				needToCorrect = true;
				isNeedToCorrect = false;
			}
		}

		private void Update()
		{
			if (IsVisible && needToCorrect)
			{
				//因为在LateUpdate进行重叠,显然会有一帧的时间里了个item显示不正常,这样的话就会看到问题,所以选择了在Update中进行..
				CorrectHeroItemPosition(lastInitIndex);
				needToCorrect = false;
			}
		}

		public void HeroDetailHelpOnClick ()
		{
			SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
			UISystem.ShowHelpTipDialog (LocalizationTool.GetText ("help_tip_heroDetail"), LocalizationTool.GetText ("help_title_heroDetail"));
		}

	/// <summary>
	/// Shares the hero last passed to SetContent. Swiping does not change that field, and the
	/// localized body is formatted with that hero's name.
	/// </summary>
	public void ButtonFacebookShareOnClick() {
		Facebook.SharingTaskData = DataManager.GetFBTaskData(19);
		string title = TextManager.GetText ("fb_share_title");
		string body = TextManager.GetText (string.Format ("fb_share_description_{0}", 1));
		string formatedBody = string.Format (body, hero.NameText);
		AndroidInterfaces.CallFacebookShare (title, formatedBody);
	}
}
