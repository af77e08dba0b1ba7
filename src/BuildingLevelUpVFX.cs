using UnityEngine;

/// <summary>
/// The effect over a building that has gone up a level: shown by Play, hidden again after duration
/// seconds.
/// </summary>
public class BuildingLevelUpVFX : MonoBehaviour
{
    public float duration = 1.5f;

    private float remainingTime;

    public void Play()
    {
        remainingTime = duration;
        gameObject.SetActive(true);
    }

    void Update()
    {
        remainingTime -= Time.deltaTime;
        if (remainingTime <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
