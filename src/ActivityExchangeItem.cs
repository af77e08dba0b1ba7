using UnityEngine;

/// <summary>
/// One offer of the exchange activity: its name, what it costs (one or two kinds), what it gives
/// and how many exchanges are left.
/// </summary>
public class ActivityExchangeItem : MonoBehaviour
{
    public UILabel nameLabel;
    public MailAttachmentItem sourceItem1;
    public MailAttachmentItem sourceItem2;
    public MailAttachmentItem rewardItem;
    public UILabel remainCountLabel;

    public void Reset(ActivityExchangeData data)
    {
        nameLabel.text = data.name;
        sourceItem1.Reset(data.sourceId1, (ItemType)data.sourceType1, data.sourceNum1);
        sourceItem2.gameObject.SetActive(data.sourceType2 != 0);
        if (data.sourceType2 != 0)
        {
            sourceItem2.Reset(data.sourceId2, (ItemType)data.sourceType2, data.sourceNum2);
        }
        rewardItem.Reset(data.rewardId, (ItemType)data.rewardType, data.rewardNum);
        remainCountLabel.text = string.Format(LocalizationTool.GetText("exchange_remain_count"), data.maxExchangeCount - data.exchangeCount);
    }
}
