using UnityEngine;

/// <summary>
/// A soldier figure on a battle field.
/// </summary>
public class BattleArmyItem : MonoBehaviour
{
    public UISprite soldierSprite;

    /// <summary>
    /// The figure drawn; null draws none.
    /// </summary>
    public Soldier Soldier
    {
        set { soldierSprite.spriteName = value != null ? value.SpriteNameText : string.Empty; }
    }
}
