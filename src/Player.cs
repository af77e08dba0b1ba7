using System;
using SimpleJson;

/// <summary>
/// The player's own state from the login reply; Player.Instance carries the change events.
/// </summary>
public class Player
{
    private static Player instance;
    public static Player Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Player();
            }
            return instance;
        }
    }

    public Action Event_PlayerNameChanged;
    public Action Event_VipLevelChanged;
    public Action Event_APChanged;

    public static long UID;
    public static int HeadIconId;
    public static int UpperId;
    public static int VipExp;
    public static int Contribution;

    private static string playerName;
    public static string PlayerName
    {
        get { return playerName; }
        set
        {
            playerName = value;
            if (Instance.Event_PlayerNameChanged != null)
            {
                Instance.Event_PlayerNameChanged();
            }
        }
    }

    private static int vip;
    public static int Vip
    {
        get { return vip; }
        set
        {
            vip = value;
            if (Instance.Event_VipLevelChanged != null)
            {
                Instance.Event_VipLevelChanged();
            }
        }
    }

    private static float apFloat;
    /// <summary>
    /// Action points with the part recovered towards the next point.
    /// </summary>
    public static float APFloat
    {
        get { return apFloat; }
        set
        {
            apFloat = value;
            if (Instance.Event_APChanged != null)
            {
                Instance.Event_APChanged();
            }
        }
    }

    public static int AP
    {
        get { return (int)apFloat; }
        set { APFloat = value; }
    }

    public static void Load(JsonObject player)
    {
        UID = Convert.ToInt64(player["uid"]);
        HeadIconId = Convert.ToInt32(player["icon"]);
        UpperId = Convert.ToInt32(player["upperId"]);
        PlayerName = player["nick"].ToString();
        Vip = Convert.ToInt32(player["vip"]);
        APFloat = Convert.ToSingle(player["ap"]);
        APBuyTimes = Convert.ToInt32(player["apBuyTimes"]);
    }

    /// <summary>
    /// How many times AP was bought today.
    /// </summary>
    public static int APBuyTimes;
    public static int RobberWinTimes;

    /// <summary>
    /// Diamonds the next AP purchase costs: the price grows with each purchase of the day.
    /// </summary>
    public static int BuyAPYuanBaoCost()
    {
        return Constant.BUY_AP_PRICE_PARAM * (APBuyTimes + 1);
    }

    /// <summary>
    /// Buys AP with diamonds; the reply sets the AP, the diamonds and the purchases of the day.
    /// </summary>
    public static void BuyAP()
    {
        NetworkManager.BuyAP(BuyAPFinish);
    }

    private static void BuyAPFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
        {
            GameSystem.SetResourceCount(ResourceId.Diamond, Convert.ToInt32(data["diamond"]));
            APBuyTimes = Convert.ToInt32(data["apBuyTimes"]);
            APFloat = Convert.ToSingle(data["ap"]);
        }
    }
}
