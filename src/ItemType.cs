/// <summary>
/// Kinds of reward and goods; the numbers are those of the server's reward lists.
/// </summary>
public enum ItemType
{
    Resource = 1,
    Hero = 2,
    Soldier = 3,
    HeroSoul = 4,
    AP = 5,
    VIP = 6,
    VipExp = 7,
    YuanBao = 8,
    Prop = 9,
    Contribution = 10,
}
