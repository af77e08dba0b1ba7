/// <summary>
/// The VIP page: what each VIP level gives.
/// </summary>
public class VipUI : BaseUI
{
    void Start()
    {
        UISystem.Instance.vipUI = this;
        pageGameObject.SetActive(false);
    }
}
