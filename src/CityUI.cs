using UnityEngine;

/// <summary>
/// The city page: the city's name and level.
/// </summary>
public class CityUI : BaseUI
{
    public UILabel cityNameLabel;
    public UILabel cityLevelLabel;

    void Start()
    {
        UISystem.Instance.cityUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        Player.Instance.Event_PlayerNameChanged += UpdateCityLabels;
        City.Instance.Event_LevelChanged += UpdateCityLabels;
        UpdateCityLabels();
    }

    private void UpdateCityLabels()
    {
        cityNameLabel.text = Player.PlayerName + TextManager.GetText("city_class_" + City.CityClass);
        cityLevelLabel.text = string.Format(TextManager.GetText("city_level"), City.CityLevel);
    }

    public GameObject robberBossButton;
    public GameObject attackRobberButton;

    /// <summary>
    /// The city shows its robber boss while one is alive.
    /// </summary>
    public bool NeedShowRobberBoss
    {
        get { return Robber.hasBoss; }
    }

    public bool RobberBossButtonVisible
    {
        set { robberBossButton.SetActive(value); }
    }

    public bool AttackRobberButtonVisible
    {
        set { attackRobberButton.SetActive(value); }
    }

    /// <summary>
    /// The robbers other than the boss still at the city.
    /// </summary>
    public int RobberCount
    {
        get { return GameSystem.robberDataList.FindAll(r => !r.isBoss && !r.defeated).Count; }
    }
}
