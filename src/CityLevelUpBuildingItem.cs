using UnityEngine;

/// <summary>
/// A building the next city level needs: its name and its level, kept current.
/// </summary>
public class CityLevelUpBuildingItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel levelLabel;

    private Building building;

    public Building Building
    {
        set
        {
            if (building != null)
            {
                building.Event_LevelChanged -= Refresh;
            }
            building = value;
            building.Event_LevelChanged += Refresh;
            Refresh(building);
        }
    }

    private void Refresh(Building changed)
    {
        nameLabel.text = changed.NameText;
        levelLabel.text = string.Format(TextManager.GetText("level_"), changed.Level);
    }
}
