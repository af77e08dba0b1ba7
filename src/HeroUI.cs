using UnityEngine;

/// <summary>
/// The heroes page; its outline sprites, one a quality (1 to 4), also frame the workshop's items.
/// </summary>
public class HeroUI : BaseUI
{
    public UISprite[] outlineSpriteList = new UISprite[4];

    void Start()
    {
        UISystem.Instance.heroUI = this;
        for (int i = 0; i < outlineSpriteList.Length; i++)
        {
            outlineSpriteList[i].spriteName = "outline_quality_" + (i + 1);
        }
        pageGameObject.SetActive(false);
    }
}
