using UnityEngine;

/// <summary>
/// One army of an enemy (a kind of soldier and its count, its heroes in subItemTable) or one of
/// its heroes (name and level).
/// </summary>
public class ArmySimpleInfoItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public UILabel countLabel;
    public UITable subItemTable;

    private object dataObject;
    /// <summary>
    /// A Soldier or a Hero; setting it draws the item.
    /// </summary>
    public object DataObject
    {
        get { return dataObject; }
        set
        {
            dataObject = value;
            Soldier soldier = value as Soldier;
            if (soldier != null)
            {
                iconSprite.spriteName = soldier.Resource.SpriteNameText;
                nameLabel.text = soldier.NameText;
                countLabel.text = soldier.PopulationCount.ToString();
            }
            else
            {
                Hero hero = (Hero)value;
                iconSprite.spriteName = "hero_" + (int)hero.Id;
                nameLabel.text = hero.NameText;
                countLabel.text = string.Format(TextManager.GetText("city_level"), hero.Level);
            }
        }
    }

    public void RepositionChild()
    {
        subItemTable.Reposition();
    }
}
