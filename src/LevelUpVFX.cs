using UnityEngine;

/// <summary>
/// The hero level-up effect (prefab FX/fx_hero_level_up): shown for one run of its animation.
/// </summary>
public class LevelUpVFX : MonoBehaviour
{
    private const float DURATION = 1.5f;

    public UISprite effectSprite;

    private float remainingTime;

    void Awake()
    {
        effectSprite.spriteName = "fx_hero_level_up";
        gameObject.SetActive(false);
    }

    public bool IsPlay
    {
        get { return gameObject.activeSelf; }
    }

    /// <summary>
    /// Plays the animation from its start.
    /// </summary>
    public void PlayAnimation()
    {
        remainingTime = DURATION;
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
