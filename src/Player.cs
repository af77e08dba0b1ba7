using System;
using System.Collections.Generic;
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
        TraderBuyCount = Convert.ToInt32(player["nTraderBuy"]);
        TraderResetCount = Convert.ToInt32(player["nTraderReset"]);
        IsExchangeActivityOpen = Convert.ToBoolean(player["exchangeOpen"]);
        HasRechargeLimitTimeReward = Convert.ToBoolean(player["rechargeLimitTime"]);
        PaidIds = ((JsonArray)player["paidIds"]).ConvertAll(Convert.ToInt32);
        Family = Family.Load((JsonObject)player["family"]);
        APBuyTimes = Convert.ToInt32(player["apBuyTimes"]);
        UpperPlayerNameText = Convert.ToString(player["upperNick"]);
        CityNo = Convert.ToInt32(player["area"]);
        if (Instance.Event_UpperChanged != null)
        {
            Instance.Event_UpperChanged();
        }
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

    /// <summary>
    /// The player's clan.
    /// </summary>
    public static Family Family;

    /// <summary>
    /// The faction battle the player takes part in, sent with its requests.
    /// </summary>
    public static int FactionBattleType;

    public Action Event_TraderBuyCountChanged;
    public Action Event_TraderRefreshCountChanged;

    /// <summary>
    /// The player's diamonds: the Diamond resource itself, so a change raises its Event_CountChanged.
    /// </summary>
    public static int YuanBao
    {
        get { return GameSystem.GetResourceCount(ResourceId.Diamond); }
        set { GameSystem.Resources[ResourceId.Diamond].ResourceCount = value; }
    }

    private static int traderBuyCount;
    /// <summary>
    /// Goods bought at the exclusive shop since its buys were last reset.
    /// </summary>
    public static int TraderBuyCount
    {
        get { return traderBuyCount; }
        set
        {
            traderBuyCount = value;
            if (Instance.Event_TraderBuyCountChanged != null)
            {
                Instance.Event_TraderBuyCountChanged();
            }
        }
    }

    private static int traderResetCount;
    /// <summary>
    /// Paid resets of the exclusive shop's buys left.
    /// </summary>
    public static int TraderResetCount
    {
        get { return traderResetCount; }
        set
        {
            traderResetCount = value;
            if (Instance.Event_TraderRefreshCountChanged != null)
            {
                Instance.Event_TraderRefreshCountChanged();
            }
        }
    }

    /// <summary>
    /// Diamonds that one reset of the exclusive shop's buys costs.
    /// </summary>
    public static int TraderResetCost
    {
        get { return Constant.TRADER_PRICE_PARAM; }
    }

    public static bool IsExchangeActivityOpen;
    public static bool HasRechargeLimitTimeReward;
    /// <summary>
    /// The recharge packages the player has paid for at least once.
    /// </summary>
    public static List<int> PaidIds = new List<int>();

    public Action Event_FamilyDismissed;
    public Action Event_FamilyQuited;

    /// <summary>
    /// The player's clan's id; 0 without a clan.
    /// </summary>
    public static int FamilyId
    {
        get { return Family != null ? Family.Id : 0; }
    }

    /// <summary>
    /// The player's own rank in the clan.
    /// </summary>
    public static FamilyRole FamilyRole
    {
        get { return Family.GetMember(UID).role; }
        set { Family.GetMember(UID).role = value; }
    }

    public Action Event_UpperChanged;
    public Action Event_CityNoChanged;

    /// <summary>
    /// The name of the lord above the player's city: a player, or the governor of an NPC city.
    /// </summary>
    public static string UpperPlayerNameText;

    private static int cityNo;
    /// <summary>
    /// The area of the map (an NPC city's id) where the player's city stands.
    /// </summary>
    public static int CityNo
    {
        get { return cityNo; }
        set
        {
            cityNo = value;
            if (Instance.Event_CityNoChanged != null)
            {
                Instance.Event_CityNoChanged();
            }
        }
    }

    /// <summary>
    /// The state the player's area belongs to.
    /// </summary>
    public static string BelongStateText
    {
        get { return TextManager.GetText("state_" + DataManager.GetNPCCityData(CityNo).State); }
    }

    public static string BelongAreaText
    {
        get { return TextManager.GetText("npc_city_name_" + CityNo); }
    }
}
