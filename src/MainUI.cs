using UnityEngine;

/// <summary>
/// The main page under every other page: the player's name, VIP level, action points and
/// resources, and the buttons to the other pages.
/// </summary>
public class MainUI : BaseUI
{
    public UILabel playerNameLabel;
    public UILabel vipLabel;
    public UILabel apLabel;
    public UILabel foodLabel;
    public UILabel woodLabel;
    public UILabel stoneLabel;
    public UILabel moneyLabel;
    public UILabel diamondLabel;

    void Start()
    {
        UISystem.Instance.mainUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        Player.Instance.Event_PlayerNameChanged += UpdatePlayerLabels;
        Player.Instance.Event_VipLevelChanged += UpdatePlayerLabels;
        Player.Instance.Event_APChanged += UpdatePlayerLabels;
        UpdatePlayerLabels();

        BindResourceLabel(ResourceId.Food, foodLabel);
        BindResourceLabel(ResourceId.Wood, woodLabel);
        BindResourceLabel(ResourceId.Stone, stoneLabel);
        BindResourceLabel(ResourceId.Money, moneyLabel);
        BindResourceLabel(ResourceId.Diamond, diamondLabel);
    }

    private void UpdatePlayerLabels()
    {
        playerNameLabel.text = Player.PlayerName;
        vipLabel.text = "VIP " + Player.Vip;
        apLabel.text = string.Format("{0}/{1}", Player.AP, Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus);
    }

    private void BindResourceLabel(ResourceId id, UILabel label)
    {
        Resource resource = GameSystem.Resources[id];
        label.text = resource.ResourceCount.ToString();
        resource.Event_CountChanged += (changed) => label.text = changed.ResourceCount.ToString();
    }

    public void ButtonCityOnClick()
    {
        UISystem.Instance.cityUI.SetPageVisible(true);
    }

    /// <summary>
    /// Shown while the home button shakes: a hero has news, or robbers are at the city.
    /// </summary>
    public GameObject homeButtonShake;

    public void CheckHomeButtonShake()
    {
        bool shake = GameSystem.HasRobberAlive();
        foreach (Hero hero in GameSystem.Heros.Values)
        {
            shake |= hero.Gained && hero.HasNofity;
        }
        homeButtonShake.SetActive(shake);
    }
}
