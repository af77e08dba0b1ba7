using UnityEngine;

/// <summary>
/// Launch page with the company logo, shown by GameManager in the Launch state.
/// </summary>
public class GameLaunchUI : MonoBehaviour
{
    public GameObject pageObject;
}
