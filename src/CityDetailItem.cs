/*
 * Shows one row of the city details for whatever object is assigned to DataObject. It draws the
 * name and number at once, and again whenever a watched population, building or hero raises its
 * change event. Assigning a new object first detaches the handler from the old one and then
 * attaches it to the new one, so a reused row stops refreshing for an object it no longer shows.
 */
using UnityEngine;

/// <summary>
/// A section or a row of the city details: a name, a number and the rows under it. A row shows a
/// building, worker, soldier, hero or sub-city, and follows its changes.
/// </summary>
public class CityDetailItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel numberLabel;
    public UITable subItemTable;

    private object dataObject;

    public string NameText
    {
        set { nameLabel.text = value; }
    }

    public string NumberText
    {
        set { numberLabel.text = value; }
    }

    public void RepositionChild()
    {
        subItemTable.Reposition();
    }

    public object DataObject
    {
        get { return dataObject; }
        set
        {
            // This must run while dataObject still holds the old value; swapping it with the
            // assignment would leave the old object still calling Changed.
            Watch(false);
            dataObject = value;
            Watch(true);
            Refresh();
        }
    }

    private void Watch(bool on)
    {
        // Only these three types are subscribed, and a null or other object subscribes nothing.
        Population population = dataObject as Population;
        Building building = dataObject as Building;
        Hero hero = dataObject as Hero;
        if (population != null)
        {
            if (on) population.Event_PopulationCountChanged += Changed; else population.Event_PopulationCountChanged -= Changed;
        }
        if (building != null)
        {
            if (on) building.Event_LevelChanged += Changed; else building.Event_LevelChanged -= Changed;
        }
        if (hero != null)
        {
            if (on) hero.Event_LevelChanged += Changed; else hero.Event_LevelChanged -= Changed;
        }
    }

    /// <summary>
    /// The event's argument is ignored, and each change redraws from dataObject.
    /// </summary>
    private void Changed(object changed)
    {
        Refresh();
    }

    /// <summary>
    /// Buildings, heroes and sub-cities show their level; workers and soldiers their count.
    /// </summary>
    private void Refresh()
    {
        string level = TextManager.GetText("level_");
        // A null object or one of no listed type leaves both labels as they were. For example, a
        // Building at level 3 shows the "level_" text formatted with 3.
        switch (dataObject)
        {
            case Building building:
                NameText = building.NameText;
                NumberText = string.Format(level, building.Level);
                break;
            case Worker worker:
                NameText = worker.NameText;
                NumberText = worker.PopulationCount.ToString();
                break;
            case Soldier soldier:
                NameText = soldier.NameText;
                NumberText = soldier.PopulationCount.ToString();
                break;
            case Hero hero:
                NameText = hero.NameText;
                NumberText = string.Format(level, hero.Level);
                break;
            case SubCity subCity:
                NameText = subCity.name;
                NumberText = string.Format(level, subCity.level);
                break;
        }
    }
}
