using SLGSanGuo.DataClass;

/// <summary>
/// What a city level brings: its name and class, the heroes a post takes and the sub-cities it
/// allows; shown as a preview of a level to come or for the level just reached.
/// </summary>
public class CityLevelUpUI : BaseUI
{
    public UILabel titleLabel;
    public UILabel cityLevelLabel;
    public UILabel heroLimitLabel;
    public UILabel subCityLimitLabel;

    void Start()
    {
        UISystem.Instance.cityLevelUpUI = this;
        pageGameObject.SetActive(false);
    }

    public void ShowCityLevelUpContent(int cityLevel, bool preview)
    {
        CityLevelData data = DataManager.GetCityLevelData(cityLevel);
        titleLabel.text = TextManager.GetText(preview ? "city_level_preview" : "city_level_reached");
        cityLevelLabel.text = TextManager.GetText("city_level_name_" + cityLevel) + City.GetCityClassText(data.Class);
        heroLimitLabel.text = string.Format(TextManager.GetText("city_level_hero_limit_"), data.DeployLimit);
        subCityLimitLabel.text = string.Format(TextManager.GetText("city_level_sub_city_limit_"), data.SubcityLimit);
        SetPageVisible(true);
    }

    public void CloseButtonOnClick()
    {
        SetPageVisible(false);
    }
}
