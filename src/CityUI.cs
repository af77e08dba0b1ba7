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
}
