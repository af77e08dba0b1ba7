using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists of items made from a prefab, reusing the items no longer shown.
/// </summary>
public class PrefabHelper
{
    /// <summary>
    /// Leaves count items in used, under parent and active: extra ones go to recycled under the
    /// recycle object (hidden), missing ones come from recycled or are made from the prefab.
    /// </summary>
    public static void AdjustPrefabItemCount<T>(int count, Transform recycle, Transform parent, List<T> used, List<T> recycled, GameObject prefab) where T : Component
    {
        while (used.Count > count)
        {
            T item = used[used.Count - 1];
            used.RemoveAt(used.Count - 1);
            item.gameObject.SetActive(false);
            item.transform.parent = recycle;
            recycled.Add(item);
        }
        while (used.Count < count)
        {
            T item;
            if (recycled.Count > 0)
            {
                item = recycled[recycled.Count - 1];
                recycled.RemoveAt(recycled.Count - 1);
                item.transform.parent = parent;
                item.gameObject.SetActive(true);
            }
            else
            {
                item = NGUITools.AddChild(parent.gameObject, prefab).GetComponent<T>();
            }
            used.Add(item);
        }
    }
}
