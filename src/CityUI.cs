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
        InitBuildingAndProduceItems();
    }

    private void UpdateCityLabels()
    {
        cityNameLabel.text = Player.PlayerName + TextManager.GetText("city_class_" + City.CityClass);
        cityLevelLabel.text = string.Format(TextManager.GetText("city_level"), City.CityLevel);
    }

    /// <summary>
    /// One tile a building, in the order of the building ids.
    /// </summary>
    public BuildingItem[] buildingItems = new BuildingItem[14];
    /// <summary>
    /// The production rates of food, wood, stone and money.
    /// </summary>
    public ResourceItem[] produceRateItems = new ResourceItem[4];

    private void InitBuildingAndProduceItems()
    {
        for (int i = 0; i < buildingItems.Length; i++)
        {
            buildingItems[i].Building = GameSystem.Buildings[(BuildingId)(i + 1)];
        }
        ResourceId[] produced = { ResourceId.Food, ResourceId.Wood, ResourceId.Stone, ResourceId.Money };
        for (int i = 0; i < produceRateItems.Length; i++)
        {
            produceRateItems[i].Resource = GameSystem.Resources[produced[i]];
            produceRateItems[i].ResourceNumberType = ResourceNumberType.SyncProduceRate;
            produceRateItems[i].DisplayNumberSign = true;
            produceRateItems[i].Init();
        }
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
