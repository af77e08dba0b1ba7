/// <summary>
/// The rankings page; a ranked player's profile opens over it.
/// </summary>
public class RankingUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.rankingUI = this;
        pageGameObject.SetActive(false);
    }
}
