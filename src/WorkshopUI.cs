using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The workshop page: one EquipmentItem for each equipment (a resource made of materials); while
/// crafting is not yet saved the save bar shows.
/// </summary>
public class WorkshopUI : BaseUI
{
    public UIGrid equipmentGrid;
    /// <summary>
    /// The colours of the qualities 1 to 4.
    /// </summary>
    public List<Color> qualityColorList = new List<Color> { Color.white, Color.green, Color.blue, new Color(0.6f, 0.2f, 0.8f) };

    private List<EquipmentItem> equipmentItems = new List<EquipmentItem>();

    void Start()
    {
        UISystem.Instance.workshopUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
        GameObject prefab = Resources.Load("Prefab/EquipmentItem") as GameObject;
        foreach (Resource resource in GameSystem.Resources.Values)
        {
            if (resource.ResourceData != null && resource.ResourceData.ConsumeResourceList.Count > 0)
            {
                EquipmentItem item = NGUITools.AddChild(equipmentGrid.gameObject, prefab).GetComponent<EquipmentItem>();
                item.name = (int)resource.Id + ".EquipmentItem";
                item.Equipment = resource;
                equipmentItems.Add(item);
            }
        }
        equipmentGrid.Reposition();
        WorkShop.Instance.Event_EquipCountChanged += EquipCountChanged;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            for (int i = 0; i < equipmentItems.Count; i++)
            {
                equipmentItems[i].FadeInAnimation(i * 0.1f);
            }
        }
    }

    /// <summary>
    /// Redraws every item's stock (after the crafting was taken back).
    /// </summary>
    public void ResetEquipments()
    {
        foreach (EquipmentItem item in equipmentItems)
        {
            item.Reset();
        }
    }

    private void EquipCountChanged(ResourceId id)
    {
        UISystem.Instance.saveDialog.Show(WorkShop.Instance.newEquips.Count > 0);
    }
}
