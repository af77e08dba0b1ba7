/// <summary>
/// The city attack page.
/// </summary>
public class AttackCityUI : BaseUI
{
    /// <summary>
    /// True while one of its fight logs is replayed.
    /// </summary>
    public bool ShowPKLog;

    void Start()
    {
        UISystem.Instance.attackCityUI = this;
        pageGameObject.SetActive(false);
    }
}
