using System;
using System.Collections.Generic;
using UnityEngine;
using GOLib.Tool;

/// <summary>
/// Root of the game's UI scene: holds the pages (each page also sets its own field in Start), the
/// page stack behind BaseUI.SetPageVisible, the dialogs and the pages' initialisation.
/// </summary>
public class UISystem : MonoBehaviour
{
    private static UISystem instance;
    public static UISystem Instance
    {
        get { return instance; }
    }

    public MainUI mainUI;
    public CityUI cityUI;
    public TutorialUI tutorialUI;
    public RechargeUI rechargeUI;
    public CityDetailUI cityDetailUI;
    public CityLevelUpUI cityLevelUpUI;
    public PlayerInfoUI playerInfoUI;
    public InputNameUI inputNameUI;
    public InputFamilyIconStringUI inputFamilyIconStringUI;
    public HeadIconChoosingUI headIconChoosingUI;
    public NoticeUI noticeUI;
    public VipUI vipUI;
    public VassalsUI vassalsUI;
    public WorldChatUI worldChatUI;
    public RankingUI rankingUI;
    public ExclusiveShopUI exclusiveShopUI;
    public ExchangeUI exchangeUI;
    public WorkshopUI workshopUI;
    public HeroUI heroUI;
    public SaveDialog saveDialog;
    public MarketUI marketUI;
    public ArmyTrainingUI armyTrainingUI;
    public HeroTrainingUI heroTrainingUI;
    public ArmyAcademyUI armyAcademyUI;
    public AltarUI altarUI;
    public HeroDetailUI heroDetailUI;
    public HeroGroupUI heroGroupUI;
    public ResolveHeroSoulDialog resolveHeroSoulDialog;
    public FamilyUI familyUI;
    public HeroChoosingUI heroChoosingUI;
    public FactionBattleUI factionBattleUI;
    public FacebookUI facebookUI;
    public PreBattleUI preBattleUI;
    public BattleUI battleUI;
    public MailUI mailUI;
    public RemainExplorationUI remainExplorationUI;
    public ArmyGroupUI armyGroupUI;
    public AttackCityUI attackCityUI;

    private static List<BaseUI> pageStack = new List<BaseUI>();
    private static Dictionary<string, Font> staticFontDict = new Dictionary<string, Font>();

    void Awake()
    {
        instance = this;
    }

    #region Fonts
    /// <summary>
    /// Collects the fonts under Resources/UIs by name.
    /// </summary>
    public static void InitStaticFontDict()
    {
        staticFontDict.Clear();
        foreach (UnityEngine.Object font in Resources.LoadAll("UIs", typeof(Font)))
        {
            staticFontDict[font.name] = (Font)font;
        }
    }

    /// <summary>
    /// The replacement font for the device's language, when one ships.
    /// </summary>
    public static void LoadReplacementFont()
    {
        Font font = Resources.Load("UIs/ReplacementFont") as Font;
        if (font != null)
        {
            staticFontDict[font.name] = font;
        }
    }
    #endregion

    #region Page stack
    public static BaseUI CurrentPage
    {
        get { return pageStack.Count > 0 ? pageStack[pageStack.Count - 1] : null; }
    }

    internal static void PushPage(BaseUI page, int popStackCount, int changeVisibleCount)
    {
        for (int i = 0; i < popStackCount && pageStack.Count > 0; i++)
        {
            RemovePage(CurrentPage, 0);
        }
        pageStack.Remove(page);
        for (int i = 0; i < changeVisibleCount && i < pageStack.Count; i++)
        {
            pageStack[pageStack.Count - 1 - i].pageGameObject.SetActive(false);
        }
        pageStack.Add(page);
        page.pageGameObject.SetActive(true);
    }

    internal static void RemovePage(BaseUI page, int changeVisibleCount)
    {
        page.pageGameObject.SetActive(false);
        if (pageStack.Remove(page))
        {
            page.RaiseQuitQueue();
        }
        for (int i = 0; i < changeVisibleCount && i < pageStack.Count; i++)
        {
            pageStack[pageStack.Count - 1 - i].pageGameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the pages above the given one and shows it; false when it is not on the stack.
    /// </summary>
    public static bool PopPageStopAt(BaseUI page)
    {
        if (!pageStack.Contains(page))
        {
            return false;
        }
        while (CurrentPage != page)
        {
            RemovePage(CurrentPage, 0);
        }
        page.pageGameObject.SetActive(true);
        return true;
    }
    #endregion

    #region Dialogs
    /// <summary>
    /// Opens a dialog: Yes calls onResult(true), No onResult(false), then onClosed; a dialog with no
    /// button closes on a tap and calls onClosed.
    /// </summary>
    public static void ShowDialog(string content, string title = null, ConfirmStyle style = ConfirmStyle.Yes,
                                  XiaoChanStyle xiaoChanStyle = XiaoChanStyle.normal, Action<bool> onResult = null,
                                  Action onClosed = null, string yesText = "", string noText = "", bool topMost = false)
    {
        GameObject prefab = Resources.Load("Prefab/DialogUI") as GameObject;
        GameObject dialog = instance != null ? NGUITools.AddChild(instance.gameObject, prefab) : (GameObject)Instantiate(prefab);
        dialog.GetComponent<DialogUI>().Show(content, title, style, xiaoChanStyle, onResult, onClosed, yesText, noText, topMost);
    }

    /// <summary>
    /// A help tip: a dialog with the tip and its title.
    /// </summary>
    public static void ShowHelpTipDialog(string tip, string title)
    {
        ShowDialog(tip, title, ConfirmStyle.Yes, XiaoChanStyle.normal);
    }

    /// <summary>
    /// Lists received rewards; the confirm button calls onConfirm, the close button onClose.
    /// </summary>
    public static void ShowRewardDialog(string title, string buttonText, List<RewardData> rewards, bool highlight,
                                        string extraText, Action onConfirm, Action onClose)
    {
        GameObject prefab = Resources.Load("Prefab/RewardDialog") as GameObject;
        GameObject dialog = NGUITools.AddChild(instance.gameObject, prefab);
        dialog.GetComponent<RewardDialog>().Show(title, buttonText, rewards, highlight, extraText, onConfirm, onClose);
    }

    private List<ResourceChangeItem> resourceChangeItems = new List<ResourceChangeItem>();

    /// <summary>
    /// Pops up the change of a resource's count ("+5 Food"); a finished popup is used again.
    /// </summary>
    public static void DisplayResourceChanged(Resource resource, int changeNumber)
    {
        ResourceChangeItem item = instance.resourceChangeItems.Find(i => !i.gameObject.activeSelf);
        if (item == null)
        {
            GameObject prefab = Resources.Load("Prefab/ResourceChangeItem") as GameObject;
            item = NGUITools.AddChild(instance.gameObject, prefab).GetComponent<ResourceChangeItem>();
            instance.resourceChangeItems.Add(item);
        }
        else
        {
            item.gameObject.SetActive(true);
        }
        item.SetChangeData(resource, changeNumber);
    }
    #endregion

    #region Initialisation
    /// <summary>
    /// Lists the pages' Init steps, run by InitHelper once the player's data has arrived.
    /// </summary>
    public static void PrepareInit()
    {
        InitHelper.Prepare(new List<Action>
        {
            () => instance.mainUI.Init(),
            () => instance.cityUI.Init(),
            () => instance.cityDetailUI.Init(),
            () => instance.playerInfoUI.Init(),
            () => instance.exclusiveShopUI.Init(),
            () => instance.exchangeUI.Init(),
            () => instance.rechargeUI.Init(),
            () => WorkShop.Instance.InitEventRegister(),
            () => instance.workshopUI.Init(),
            () => instance.heroDetailUI.Init(),
            () => instance.heroGroupUI.Init(),
            () => instance.familyUI.Init(),
            () => instance.factionBattleUI.Init(),
            () => instance.facebookUI.Init(),
            () => instance.preBattleUI.Init(),
            () => instance.mailUI.Init(),
        });
    }

    /// <summary>
    /// After the pages' Init: the loading page closes, the main page and the city page show, and the
    /// tutorial goes on where it was.
    /// </summary>
    public void EnterMainPage()
    {
        EnterGameLoadUI.Instance.loadingPage.SetActive(false);
        mainUI.SetPageVisible(true);
        mainUI.ButtonCityOnClick();
        TutorialManager.CheckTutorial();
    }
    #endregion

    /// <summary>
    /// Hides the bar that saves the workshop's crafting.
    /// </summary>
    public static void CloseSaveDialog()
    {
        instance.saveDialog.Show(false);
    }

    /// <summary>
    /// A dialog with the hero's description under its name.
    /// </summary>
    public static void ShowHeroDescDialog(Hero hero)
    {
        ShowDialog(TextManager.GetText("hero_desc_" + (int)hero.Id), hero.NameText);
    }

    /// <summary>
    /// Puts a share button at the position under the parent; a tap calls onClick.
    /// </summary>
    public static void AddFacebookShareButton(GameObject parent, Vector3 localPosition, EventDelegate.Callback onClick)
    {
        GameObject button = NGUITools.AddChild(parent);
        button.name = "FacebookShareButton";
        button.transform.localPosition = localPosition;
        EventDelegate.Add(button.AddComponent<UIButton>().onClick, onClick);
    }

    /// <summary>
    /// Describes a kind of soldier.
    /// </summary>
    public static void ShowSoldierDescDialog(Soldier soldier)
    {
        ShowDialog(TextManager.GetText("soldier_desc_" + (int)soldier.Id), soldier.NameText);
    }

    /// <summary>
    /// Asks to spend diamonds: the confirm button carries the cost; a dialog with only a confirm
    /// button also gets a No, so the player can decline.
    /// </summary>
    public static void ShowDiamondCostDialog(string content, string title, int diamondCost, ConfirmStyle style, Action<bool> onResult)
    {
        ShowDialog(content, title, style == ConfirmStyle.Yes ? ConfirmStyle.YesNo : style, XiaoChanStyle.normal, onResult,
                   null, string.Format(TextManager.GetText("diamond_cost_"), diamondCost));
    }

    /// <summary>
    /// A help tip shown once (the caller records it), pointing at the part it explains.
    /// </summary>
    public static void ShowHelpTipOnceDialog(string tip, string title, Transform target)
    {
        ShowHelpTipDialog(tip, title);
    }
}
