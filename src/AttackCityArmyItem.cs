using UnityEngine;

/// <summary>
/// One army row of the attack-city page.
/// </summary>
public class AttackCityArmyItem : MonoBehaviour
{
}
