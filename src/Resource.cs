/*
 * Keeps one resource's count and hourly production rate, and raises a change event only when a
 * setter receives a different value. The name and description texts are looked up by a key prefix
 * plus the numeric id, and the sprite name is built the same way. The table row comes from
 * GameSystem.resourceDatas by id. Subclasses may override the name, sprite, description and count.
 */
using System;
using SLGSanGuo.DataClass;

/// <summary>
/// One resource of the player: its count and production rate per hour.
/// </summary>
public class Resource
{
    public ResourceId Id;
    public Action<Resource> Event_CountChanged;
    public Action<Resource> Event_ProduceRateChanged;

    private int resourceCount;
    private int produceRate;

    public Resource(ResourceId id)
    {
        Id = id;
    }

    public virtual string NameText
    {
        // For Wood (2), the key is resource_name_2.
        get { return TextManager.GetText("resource_name_" + (int)Id); }
    }

    public virtual string SpriteNameText
    {
        get { return "resource_" + (int)Id; }
    }

    public virtual int ResourceCount
    {
        get { return resourceCount; }
        set
        {
            // Assigning the same value raises nothing, so listeners only see real changes.
            if (resourceCount != value)
            {
                resourceCount = value;
                if (Event_CountChanged != null)
                {
                    Event_CountChanged(this);
                }
            }
        }
    }

    public int ProduceRate
    {
        get { return produceRate; }
        set
        {
            if (produceRate != value)
            {
                produceRate = value;
                if (Event_ProduceRateChanged != null)
                {
                    Event_ProduceRateChanged(this);
                }
            }
        }
    }

    public virtual string DescriptionText
    {
        get { return TextManager.GetText("resource_description_" + (int)Id); }
    }

    /// <summary>
    /// The resource's row of the resource table (GameSystem.resourceDatas), null for one without.
    /// </summary>
    public ResourceData ResourceData
    {
        get { return GameSystem.resourceDatas.Get((int)Id); }
    }

    /// <summary>
    /// Goes through the property, so the change event fires just as it does for a direct
    /// assignment.
    /// </summary>
    public void SetCount(int count)
    {
        ResourceCount = count;
    }
}
