/*
 * Shows one resource with its icon, name and a number that follows the resource's count, follows
 * its produce rate, or is set by hand. The Resource setter fills the icon and name and drops old
 * handlers. The ResourceNumberType setter then hooks the handlers for the chosen mode, so the type
 * must be set after the resource. Init separately listens to the store house, whose changes can
 * turn a positive rate grey when the resource is full.
 */
using UnityEngine;
using System;

public class ResourceItem : MonoBehaviour
{
    public UISprite sprite;
    public UILabel  nameLabel;
    public UILabel  numberLabel;
	
	public UIEventTrigger eventTrigger;

    Color positiveNumberColor = new Color(63.0f / 255, 108.0f / 255, 12.0f / 255);
    Color negativeNumberColor = Color.red;
    Color storeHouseFullNumberColor = Color.gray;

    Resource resource;
    ResourceNumberType resourceNumberType;
    bool displayNumberSign = false;

    public Resource Resource
    {
        get { return resource; }
        set
        {
            // The previous resource's handlers go, so it no longer rewrites this label.
            if (resource != null)
            {
                UnhookResource();
            }
            // The value must not be null, because the next lines read its sprite and name.
            resource = value;

            sprite.spriteName = resource.SpriteNameText;
            sprite.MakePixelPerfect();
			
            nameLabel.text = resource.NameText;
        }
    }

    public string NumberText
    {
        get { return numberLabel.text; }
        set
        {
            // With the sign on, value must parse as an integer; "12" becomes "+12".
            if (displayNumberSign)
            {
                numberLabel.text = Convert.ToInt32(value).ToString("+0;-0");
            }
            else
            {
                numberLabel.text = value;
            }
        }
    }

    public ResourceNumberType ResourceNumberType
    {
        get { return resourceNumberType; }
        set
        {
            resourceNumberType = value;

            RefreshTextColor();

            // Each mode unhooks the other mode's handlers and its own before hooking its own, so a
            // resource never updates the label twice.
            switch (resourceNumberType)
            {
                case ResourceNumberType.SyncCount:
                    if (resource != null)
                    {
                        UnhookResource();

                        resource.Event_CountChanged += ResourceCountChanged;
                        // The label is filled right away, so it is correct before the first count
                        // event.
                        NumberText = resource.ResourceCount.ToString();
                    }
                    break;
                case ResourceNumberType.SyncProduceRate:
                    if (resource != null)
                    {
                        UnhookResource();
                        resource.Event_CountChanged += ResourceCountChangedForRate;
                        resource.Event_ProduceRateChanged += ResourceProduceRateChanged;
                        NumberText = resource.ProduceRate.ToString();
                    }
                    break;
                case ResourceNumberType.Custom:
                    if (resource != null)
                    {
                        UnhookResource();
                    }
                    break;
            }
        }
    }

    public bool DisplayNumberSign
    {
        get { return displayNumberSign; }
        set
        {
            displayNumberSign = value;

            RefreshTextColor();

            // Turning the sign on re-renders the number through NumberText. In Custom mode the
            // current label text is parsed again, so it must hold an integer.
            if (displayNumberSign)
            {
                switch (resourceNumberType)
                {
                    case ResourceNumberType.SyncCount:
                        NumberText = resource.ResourceCount.ToString();
                        break;
                    case ResourceNumberType.SyncProduceRate:
                        NumberText = resource.ProduceRate.ToString();
                        break;
                    case ResourceNumberType.Custom:
                        NumberText = Convert.ToInt32(NumberText).ToString("+0;-0");
                        break;
                }
            }
            else
            {
                // Turning the sign off strips one leading '+' or '-' from the label, so "+12"
                // becomes "12".
                if (NumberText[0].Equals('+') || NumberText[0].Equals('-'))
                {
                    NumberText = NumberText.Substring(1);
                }
            }
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// These handlers are removed in OnDestroy only when a resource has been set.
    /// </summary>
    public void Init()
    {
        GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged += HandleStoreHouseLevelChanged;
        GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed += HandleStoreHouseProduceImpactChanged;
    }

    /// <summary>
    /// Releases what Init and the number type hooked (both after the resource is set), so nothing
    /// calls into a destroyed item.
    /// </summary>
    void OnDestroy()
    {
        if (resource != null)
        {
            GameSystem.Buildings[BuildingId.StoreHouse].Event_LevelChanged -= HandleStoreHouseLevelChanged;
            GameSystem.Buildings[BuildingId.StoreHouse].Event_ProduceImpact_Changed -= HandleStoreHouseProduceImpactChanged;
            UnhookResource();
        }
    }

    /// <summary>
    /// Takes every number handler of either mode off the resource.
    /// </summary>
    void UnhookResource()
    {
        resource.Event_CountChanged -= ResourceCountChanged;
        resource.Event_CountChanged -= ResourceCountChangedForRate;
        resource.Event_ProduceRateChanged -= ResourceProduceRateChanged;
    }

    void ResourceCountChanged(Resource resource)
    {
        NumberText = resource.ResourceCount.ToString();
        RefreshTextColor();
    }

    /// <summary>
    /// Hooked to the count event in rate mode, so the rate label is redrawn on every count change
    /// as well as on rate changes.
    /// </summary>
    void ResourceCountChangedForRate(Resource resource)
    {
        NumberText = resource.ProduceRate.ToString();
        RefreshTextColor();
    }

    void ResourceProduceRateChanged(Resource resource)
    {
        NumberText = resource.ProduceRate.ToString();
        RefreshTextColor();
    }

    /// <summary>
    /// Rate colouring applies only when the sign is shown in SyncProduceRate mode. A rate of 0 or
    /// more is green, a negative rate is red, and a positive rate on a full resource is grey. Every
    /// other case uses the positive colour.
    /// </summary>
    void RefreshTextColor()
    {
        if(displayNumberSign && resourceNumberType == ResourceNumberType.SyncProduceRate)
        {
            numberLabel.color = resource.ProduceRate >= 0 ? positiveNumberColor : negativeNumberColor;

            if (resource.ProduceRate > 0 && GameSystem.IsResourceFull(resource.Id))
            {
                numberLabel.color = storeHouseFullNumberColor;
            }
        }
        else
        {
            numberLabel.color = positiveNumberColor;
        }
    }

    void HandleStoreHouseLevelChanged(Building building)
    {
        RefreshTextColor();
    }

    void HandleStoreHouseProduceImpactChanged()
    {
        RefreshTextColor();
    }
}
