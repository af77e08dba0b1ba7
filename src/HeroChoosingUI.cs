using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The page where the player chooses the heroes of a storage (a troop, a building), each hero in
/// one storage at most.
/// </summary>
public class HeroChoosingUI : BaseUI
{
    public UILabel chosenHerosLabel;

    private IHeroStorage mStorage;
    private List<IHeroStorage> mStorageList;
    private bool mMoveFromOthers;
    private string mUsedTip;

    void Start()
    {
        UISystem.Instance.heroChoosingUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the storage up to its cap with the strongest gained heroes that no storage of the list
    /// holds (the list may hold the storage itself).
    /// </summary>
    public void AutoChooseHeroForStorage(IHeroStorage storage, List<IHeroStorage> storageList)
    {
        List<Hero> heros = new List<Hero>(storage.Heros);
        foreach (Hero hero in GameSystem.Heros.Values.OrderByDescending(h => h.Level))
        {
            if (heros.Count >= storage.HeroMaxCount)
            {
                break;
            }
            if (hero.Gained && HolderOf(hero, storageList) == null)
            {
                heros.Add(hero);
            }
        }
        storage.SetHerosToList(heros);
    }

    /// <summary>
    /// Opens the page for the storage; a hero held by another storage of the list is taken from it
    /// when moveFromOthers, else usedTip shows.
    /// </summary>
    public void EnterMeWithStorage(IHeroStorage storage, List<IHeroStorage> storageList, bool moveFromOthers, string usedTip)
    {
        mStorage = storage;
        mStorageList = storageList;
        mMoveFromOthers = moveFromOthers;
        mUsedTip = usedTip;
        SetPageVisible(true);
        UpdateChosenHeros();
    }

    /// <summary>
    /// A tap on a hero: a chosen one leaves the storage, another joins it while there is room.
    /// </summary>
    public void HeroOnClick(HeroId id)
    {
        Hero hero = GameSystem.Heros[id];
        List<Hero> heros = new List<Hero>(mStorage.Heros);
        if (!heros.Remove(hero))
        {
            IHeroStorage holder = HolderOf(hero, mStorageList);
            if (holder != null && !mMoveFromOthers)
            {
                UISystem.ShowDialog(mUsedTip);
                return;
            }
            if (!hero.Gained || heros.Count >= mStorage.HeroMaxCount)
            {
                return;
            }
            if (holder != null)
            {
                holder.SetHerosToList(holder.Heros.Where(h => h != hero).ToList());
            }
            heros.Add(hero);
        }
        mStorage.SetHerosToList(heros);
        UpdateChosenHeros();
    }

    public void CloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    private static IHeroStorage HolderOf(Hero hero, List<IHeroStorage> storageList)
    {
        return storageList.Find(s => s.Heros.Contains(hero));
    }

    private void UpdateChosenHeros()
    {
        chosenHerosLabel.text = string.Join(", ", mStorage.Heros.Select(h => h.NameText).ToArray());
    }
}
