using UnityEngine;

/// <summary>
/// The icon of a hero's shards.
/// </summary>
public class HeroSoulIconItem : MonoBehaviour
{
    public UISprite iconSprite;

    public void RefreshHeroSoulIcon(HeroId heroId)
    {
        iconSprite.spriteName = "hero_soul_" + (int)heroId;
    }
}
