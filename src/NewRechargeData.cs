/// <summary>
/// One recharge package: Number diamonds for Price (in cents, shown as PriceName); the bonus
/// diamonds of a first pay (LimitTimeReward during the limited-time offer, else OverTimeReward)
/// and of the double reward; ProductId is the store's product.
/// </summary>
public class NewRechargeData
{
    public int ID;
    public int Number;
    public int Price;
    public string PriceName;
    public string Name;
    public string Image;
    public string ProductId;
    public int LimitTimeReward;
    public int OverTimeReward;
    public int Reward;
}
