using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Atlases made when an item first needs them and shared by every item after.
/// </summary>
public class DynamicAtlasProvider
{
    private static DynamicAtlasProvider instance;
    public static DynamicAtlasProvider Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DynamicAtlasProvider();
            }
            return instance;
        }
    }

    private Dictionary<DynamicAtlasEnum, UIAtlas> atlases = new Dictionary<DynamicAtlasEnum, UIAtlas>();

    /// <summary>
    /// Gives the sprites of an item (root) the atlas, then calls onProvided.
    /// </summary>
    public void ProvideAtlasForPrefab(DynamicAtlasEnum which, GameObject root, UISprite[] sprites, Action onProvided)
    {
        UIAtlas atlas;
        if (!atlases.TryGetValue(which, out atlas) || atlas == null)
        {
            GameObject go = new GameObject(which + "Atlas");
            UnityEngine.Object.DontDestroyOnLoad(go);
            atlas = go.AddComponent<UIAtlas>();
            atlases[which] = atlas;
        }
        foreach (UISprite sprite in sprites)
        {
            sprite.atlas = atlas;
        }
        if (onProvided != null)
        {
            onProvided();
        }
    }
}
