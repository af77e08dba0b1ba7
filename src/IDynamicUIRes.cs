using UnityEngine;

/// <summary>
/// A page whose sprites come from an atlas bundle loaded while the page is in use.
/// </summary>
public interface IDynamicUIRes
{
    AssetBundle AssetBundle { get; set; }

    UISprite[] Sprites { get; }

    void LoadAtlas(bool justLoad = false);

    void UnLoadAtlas();

    void SetSpriteAtlas(UIAtlas atlas);
}
