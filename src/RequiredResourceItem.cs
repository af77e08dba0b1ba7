/*
 * Shows a required amount of one resource. The number is painted normalColor when the player's
 * count covers it and disableColor otherwise, and it is recoloured whenever the resource's count
 * changes.
 */
using UnityEngine;

public class RequiredResourceItem : MonoBehaviour
{
    public Color normalColor = new Color(29.0f / 255.0f, 154.0f / 255, 0.0f/255);
    public Color disableColor = Color.red;

    public UILabel nameLabel;
    public UILabel numberLabel;
    public UISprite iconSprite;

    public bool showName;

    Resource resource;
    int requiredAmount;

    public Resource Resource
    {
        get { return resource; }
        set
        {
            // Unsubscribes from the previous resource so its count changes stop recolouring this
            // item; a null value hides the whole item.
            if (resource != null)
            {
                resource.Event_CountChanged -= RefreshRequiredAmountColor;
            }

            resource = value;

            if (resource != null)
            {
                gameObject.SetActive(true);

                resource.Event_CountChanged += RefreshRequiredAmountColor;

                RefreshAll();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public int RequiredAmount
    {
        get { return requiredAmount; }
        set
        {
            requiredAmount = value;

            if (resource != null)
            {
                RefreshRequiredAmount();
                RefreshRequiredAmountColor(null);
            }
        }
    }

    void Start () 
    {
        // showName is read once in Start, so changing it later does not show or hide the name
        // label.
        if (!showName)
        {
            nameLabel.gameObject.SetActive(false);
        }
        else
        {
            nameLabel.gameObject.SetActive(true);
        }

    }
    
    void RefreshAll()
    {
        if (resource != null)
        {
            iconSprite.spriteName = resource.SpriteNameText;
            iconSprite.MakePixelPerfect();

            nameLabel.text = resource.NameText;

            RefreshRequiredAmount();
            RefreshRequiredAmountColor(null);
        }
    }

    void RefreshRequiredAmount()
    {
        numberLabel.text = requiredAmount.ToString();
    }

    /// <summary>
    /// The argument is ignored and only matches the count-changed event. Example: a count of 5
    /// against a required 8 is red, while 8 against 8 uses normalColor.
    /// </summary>
    void RefreshRequiredAmountColor(Resource whichResource)
    {
        if (resource.ResourceCount < requiredAmount)
        {
            numberLabel.color = disableColor;
        }
        else
        {
            numberLabel.color = normalColor;
        }
    }
}
