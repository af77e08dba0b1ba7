using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// The relic exploration page: the map's tiles from the server, and at the top the current
/// tile's picture and reward. The current tile's enemies are fought or swept through the
/// pre-battle page.
/// </summary>
public class RemainExplorationUI : BaseUI
{
    public UIGrid itemGrid;
    public UITexture targetTextrue;
    public UISprite targetResSprite;
    public GameObject topInfo;
    public GameObject topHeroInfo;
    public GameObject topRelicInfo;
    public GameObject topEmptyInfo;
    public GameObject lightingFX;
    public UILabel stepLabel;
    public UILabel winEnemyLabel;

    private GameObject itemPrefab;
    private List<RemainExplorationItem> items = new List<RemainExplorationItem>();
    private int currentStep;
    private int winEnemy;
    private UIAtlas resAtlas;

    /// <summary>
    /// The tile of the current step.
    /// </summary>
    public RemainExplorationItem currentItem { get; private set; }

    public int CurrentStep
    {
        get { return currentStep; }
    }

    /// <summary>
    /// How many relic enemies the player has beaten.
    /// </summary>
    public int WinEnemy
    {
        get { return winEnemy; }
        set
        {
            winEnemy = value;
            winEnemyLabel.text = value.ToString();
        }
    }

    public RelicPosDatas RelicPosDatas
    {
        get { return DataManager.GetRelicPosDatas(); }
    }

    /// <summary>
    /// The atlas of the reward sprite at the top.
    /// </summary>
    public UIAtlas targetResAtlas
    {
        get { return resAtlas; }
        set
        {
            resAtlas = value;
            targetResSprite.atlas = value;
        }
    }

    void Start()
    {
        UISystem.Instance.remainExplorationUI = this;
        pageGameObject.SetActive(false);
        itemPrefab = Resources.Load("Prefab/RemainExplorationItem") as GameObject;
    }

    /// <summary>
    /// Showing the page fetches the map; leaving it makes the robber list stale, since the relic
    /// enemies took its place.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            NetworkManager.GetRelicInfo(GetRelicInfoFinish);
        }
        else
        {
            UISystem.Instance.preBattleUI.RobberDataDirty = true;
        }
    }

    /// <summary>
    /// Reply {step, winEnemy, tiles: [{step, type, enemy (robber entries, optional), reward:
    /// {type, id, num}}]}.
    /// </summary>
    public void GetRelicInfoFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            return;
        }
        currentStep = Convert.ToInt32(data["step"]);
        stepLabel.text = currentStep.ToString();
        WinEnemy = Convert.ToInt32(data["winEnemy"]);
        foreach (RemainExplorationItem old in items)
        {
            old.gameObject.SetActive(false);
            Destroy(old.gameObject);
        }
        items.Clear();
        currentItem = null;
        foreach (JsonObject tile in (JsonArray)data["tiles"])
        {
            RemainExplorationItem item = NGUITools.AddChild(itemGrid.gameObject, itemPrefab).GetComponent<RemainExplorationItem>();
            item.Step = Convert.ToInt32(tile["step"]);
            if (item.Step == currentStep)
            {
                currentItem = item;
            }
            object enemy;
            if (tile.TryGetValue("enemy", out enemy))
            {
                item.EnemyJson = (JsonArray)enemy;
            }
            foreach (RewardData reward in ItemHelper.ReceiveItems((JsonObject)tile["reward"], false))
            {
                item.resList.Add(new BaseResource { Type = (int)reward.Type, Id = reward.Id, Count = reward.Count });
            }
            item.Type = Convert.ToInt32(tile["type"]);
            items.Add(item);
        }
        // Every tile puts its reward at the top; the current one goes last so that its own stays.
        foreach (RemainExplorationItem item in items)
        {
            if (item != currentItem)
            {
                item.Init();
            }
        }
        if (currentItem != null)
        {
            currentItem.Init();
        }
        itemGrid.Reposition();
    }

    /// <summary>
    /// Fights the current tile's enemies: they show on the pre-battle page's robber list.
    /// </summary>
    public void ButtonFightOnClick()
    {
        if (currentItem != null && currentItem.EnemyJson != null)
        {
            UISystem.Instance.preBattleUI.BattleType = BattleType.RelicExploration;
            UISystem.Instance.preBattleUI.ButtonSearchOnClick();
        }
    }

    /// <summary>
    /// The top shows the hero picture (0), the relic sprite (1) or nothing (3).
    /// </summary>
    public void ShowTopInfo(int mode)
    {
        topHeroInfo.SetActive(mode == 0);
        topRelicInfo.SetActive(mode == 1);
        topEmptyInfo.SetActive(mode == 3);
    }

    public void ShowTopInfo(bool visible)
    {
        topInfo.SetActive(visible);
    }

    public void ShowLightingFX()
    {
        lightingFX.SetActive(true);
    }

    /// <summary>
    /// The current tile's enemies are beaten: the tile is left empty.
    /// </summary>
    public void RemoveExplorationItem()
    {
        currentItem.EnemyJson = null;
        currentItem.Type = 0;
    }
}
