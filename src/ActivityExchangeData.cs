/// <summary>
/// One offer of the exchange activity: give sourceNum1 of the first source (and sourceNum2 of the
/// second, when sourceType2 is not 0) for rewardNum of the reward, at most maxExchangeCount times.
/// </summary>
public class ActivityExchangeData
{
    public int exchangeId;
    public int sourceType1;
    public int sourceId1;
    public int sourceNum1;
    public int sourceType2;
    public int sourceId2;
    public int sourceNum2;
    public int rewardType;
    public int rewardId;
    public int rewardNum;
    public int maxExchangeCount;
    public int exchangeCount;
    public string name;
}
