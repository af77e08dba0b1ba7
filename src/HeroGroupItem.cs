using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of a hero preset (prefab Prefab/HeroGroupItem): the soldier or building and the
/// heroes saved for it.
/// </summary>
public class HeroGroupItem : MonoBehaviour
{
    public UILabel storageNameLabel;
    public UILabel heroNamesLabel;

    private HeroGroup heroGroup;

    public HeroGroup HeroGroup
    {
        get { return heroGroup; }
    }

    public void Reset(HeroGroup group)
    {
        heroGroup = group;
        storageNameLabel.text = group.heroStorageType == HeroStorageType.building
            ? GameSystem.Buildings[(BuildingId)group.storageId].NameText
            : GameSystem.Soldiers[(SoldierId)group.storageId].NameText;
        heroNamesLabel.text = HeroDispatch.GetHeroNames(group.heroIdList.ConvertAll(id => GameSystem.Heros[id]));
    }
}
