using UnityEngine;

/// <summary>
/// The bar shown while the workshop has crafting not yet saved: save uploads it, cancel takes it back.
/// </summary>
public class SaveDialog : MonoBehaviour
{
    public GameObject pageGameObject;
    public UILabel contentLabel;

    void Start()
    {
        UISystem.Instance.saveDialog = this;
        contentLabel.text = TextManager.GetText("workshop_save_tip");
        pageGameObject.SetActive(false);
    }

    public void Show(bool visible)
    {
        pageGameObject.SetActive(visible);
    }

    public void SaveButtonOnClick()
    {
        WorkShop.Instance.UploadNewEquipToServer();
    }

    public void CancelButtonOnClick()
    {
        WorkShop.Instance.CancelProduceEquip();
        UISystem.Instance.workshopUI.ResetEquipments();
        Show(false);
    }
}
