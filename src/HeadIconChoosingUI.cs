using SLGSanGuo.DataClass;

/// <summary>
/// The page where the player chooses a head icon.
/// </summary>
public class HeadIconChoosingUI : BaseUI
{
    /// <summary>
    /// NPC lords are heroes: their head icon is the hero's, "2" followed by the hero id (hero 4
    /// gives 24); a name of no hero gives the first hero's.
    /// </summary>
    public static int TranslateNPCNameToHeadiconId(string npcName)
    {
        HeroDatas heroDatas = DataManager.GetHeroDatas();
        HeroData hero = heroDatas.list.Find(h => TextManager.GetText("hero_name_" + h.ID) == npcName) ?? heroDatas.list[0];
        return System.Convert.ToInt32("2" + hero.ID);
    }

    void Start()
    {
        UISystem.Instance.headIconChoosingUI = this;
        pageGameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the chooser for the player's own head icon; the choice goes to the profile page's
    /// ChangeMyIcon.
    /// </summary>
    public void EnterMeFromHeadIconChoosing()
    {
        SetPageVisible(true);
    }
}
