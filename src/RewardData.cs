/// <summary>
/// One reward: what it is and how many.
/// </summary>
public class RewardData
{
    public ItemType Type;
    public int Id;
    public int Count;

    public RewardData(ItemType type, int id, int count)
    {
        Type = type;
        Id = id;
        Count = count;
    }
}
