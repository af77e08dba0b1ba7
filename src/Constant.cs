/*
 * Holds game-wide settings as static fields of Constant, with the helpers that read them.
 * Initialize counts how many numbered localization keys each event text family has, fills a first
 * set of 24-entry family war hour tables and builds the quality colours that carry alpha.
 * SyncGlobalData then overwrites tunable fields from a server JSON object and, as its last step,
 * rebuilds the hour tables from two time expressions, falling back to a built-in schedule. The
 * Translate methods look up those tables by the local hour of a millisecond timestamp, so one of
 * these two setup paths must run before them. Other helpers convert city level, wait time, strings
 * and colour bytes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;
/// <summary>
/// 游戏相关常量
/// </summary>
public class Constant
{
    /// <summary>
    /// Reference screen size in pixels, portrait, since the width is smaller than the height.
    /// </summary>
    public const int SCREEN_WIDTH = 720;
    public const int SCREEN_HEIGHT = 1280;
    public const int CITY_PAGE_SCROLL_THRESHOLD = 10;
    public const int HERO_DETAIL_PAGE_SCROLL_THRESHOLD = 100;
    public const float CITY_COLLECT_RES_COOL_DOWN_TIME = 1f;
    /// <summary>
    /// 在城市页连续点击到100下时触发疯狂收税
    /// </summary>
    public const int CITY_COLLECT_RES_CRAZY_TIMES = 100;
    /// <summary>
    /// 疯狂收税一次，收取100基础资源
    /// </summary>
    public const int CITY_COLLECT_RES_CRAZY_BASE_AMOUNT = 100;
    /// <summary>
    /// 疯狂收税持续5秒
    /// </summary>
    public const float CITY_COLLECT_RES_CRAZY_TIME = 5f;

    //武将打造装备所需要的最大装备数
    public const int NEED_EQUIPMENT_COUNT_MAX = 3;

    /// <summary>
    /// Counts of consecutive localization keys per event text family; all are zero until Initialize
    /// increments them. For example, if event_hero_get_1 to event_hero_get_5 exist and
    /// event_hero_get_6 does not, LOC_EVENT_HERO_GET_MAX_NUMBER ends at 5.
    /// </summary>
    public static int LOC_EVENT_HERO_GET_MAX_NUMBER = 0;
    public static int LOC_EVENT_HERO_OWN_MAX_NUMBER = 0;
    public static int LOC_EVENT_HERO_UPGRADE_MAX_NUMBER = 0;
    public static int LOC_EVENT_RESOURCE_GET_MAX_NUMBER = 0;
    public static int LOC_EVENT_PROP_GET_MAX_NUMBER = 0;
    public static int LOC_EVENT_RESOURCE_GET2_MAX_NUMBER = 0;
    public static int LOC_EVENT_ROBBER_MAX_NUMBER = 0;
    public static int LOC_EVENT_SECRET_SHOP_MAX_NUMBER = 0;
    public static int LOC_EVENT_NOTHING_MAX_NUMBER = 0;
    public static int LOC_EVENT_COLLECTION_MAX_NUMBER = 0;
    public static int LOC_EVENT_COMPLETE_MAX_NUMBER = 0;
    public static int LOC_EVENT_DISCOUNT_MAX_NUMBER = 0;
    public static int LOC_EVENT_KILL_ROBBER_MAX_NUMBER = 0;
    public static int LOC_EVENT_GOT_TASK_MAX_NUMBER = 0;
    public static int LOC_TAX_NOTE3_MAX_NUMBER = 0;
    public static int LOC_TAX_NOTE4_MAX_NUMBER = 0;
    public static int LOC_WELCOME_MAX_NUMBER = 0;

    //资源刷新频率
    public const float RESOURCE_REFRESH_INTERVAL = 60;
    //商店数据服务器保存的时间
    public const float SHOP_REFRESH_INTERVAL = 10800;

    /// <summary>
    /// Both tax intervals are defaults; SyncGlobalData replaces them from the taxCollectCycle and
    /// levyInterval keys, which it reads with no presence check.
    /// </summary>
    public static float COLLECT_TAX_INTERVAL_OLD = 3600f;
    public static float COLLECT_TAX_INTERVAL = 600f;

    /// <summary>
    /// Action point settings. apMax, apPriceParam and the three AP cost keys are read
    /// unconditionally in SyncGlobalData, so these defaults hold only until the first sync.
    /// </summary>
    public static int AP_MAX = 30;
    public static int BUY_AP_PRICE_PARAM = 50;
    public static int YUAN_BAO_COST_OF_REFRESH_SHOP = 10;

    public static int AP_COST_OF_STROLL = 2;
    public static int AP_COST_OF_ROBBER = 1;
    public static int AP_COST_OF_INVADE = 3;

    /// <summary>
    /// Replaced by apRecoverCycle on sync; the declared default applies only before then.
    /// </summary>
    public static int AP_RECOVER_INTERVAL = 361;
    public const int PRE_BATTLE_AUTO_START_TIME = 15; // 虎牢关最后15秒准备阶段
    public const float RESOURCE_CHANGED_DISPLAY_INTERVAL = 0.4f;
    public const float REFRESH_TASK_STATE_DURATION = 3f;
    public const int PLAYER_UID_START = 10000;
    public const int RESOURCE_PRODUCE_RANK_MAX = 4;

    #region colors
    //通用品质颜色
    public static Color COLOR_S = new Color(0xE6 / 255f, 0x6E / 255f, 0x19 / 255f);
    /// <summary>
    /// Quality colours run from C to S, and the arrays below are indexed 0 to 3 in that order:
    /// green, blue, purple, orange.
    /// </summary>
    public static Color COLOR_A = new Color(0xC8 / 255f, 0x0 / 255f, 0xFF / 255f);
    public static Color COLOR_B = new Color(0x0 / 255f, 0xAA / 255f, 0xFF / 255f);
    public static Color COLOR_C = new Color(0x32 / 255f, 0xF0 / 255f, 0x46 / 255f);

    /// <summary>
    /// Static field initializers run in textual order, so COLOR_C to COLOR_S are already set when
    /// this array is built. If the array were moved above them, it would capture default colours
    /// with every component zero.
    /// </summary>
    public static Color[] HERO_QUALITY_COLOR_ARRAY = new Color[]{COLOR_C, COLOR_B, COLOR_A, COLOR_S};
    /// <summary>
    /// Each entry scales the matching quality colour's RGB by 0.3. Because the constructor gets
    /// only three components, alpha is 1. For COLOR_B, which is (0, 170/255, 1), the dark entry is
    /// (0, 0.2, 0.3).
    /// </summary>
    public static Color[] HERO_QUALITY_COLOR_DARK_ARRAY = new Color[]{
        new Color(COLOR_C.r * 0.3f, COLOR_C.g * 0.3f, COLOR_C.b * 0.3f), // 绿
			new Color(COLOR_B.r * 0.3f, COLOR_B.g * 0.3f, COLOR_B.b * 0.3f), // 蓝
			new Color(COLOR_A.r * 0.3f, COLOR_A.g * 0.3f, COLOR_A.b * 0.3f), // 紫
			new Color(COLOR_S.r * 0.3f, COLOR_S.g * 0.3f, COLOR_S.b * 0.3f) // 橙
    };
    /// <summary>
    /// These three arrays hold default transparent black colours until Initialize assigns all four
    /// slots of each.
    /// </summary>
    public static Color[] heroFillTopColorArray = new Color[4];
    public static Color[] heroFillBottomColorArray = new Color[4];
    public static Color[] heroEvoDecorationColorArray = new Color[4];

    //富文本字符串格式
    public static string Str_COLOR_S = "[E66E19]{0}[-]";
    /// <summary>
    /// Format strings for rich text. string.Format puts the value at {0}, the bracketed hex sets
    /// the colour and [-] ends it. The first four hex codes repeat the byte values of COLOR_S,
    /// COLOR_A, COLOR_B and COLOR_C.
    /// </summary>
    public static string Str_COLOR_A = "[C800FF]{0}[-]";
    public static string Str_COLOR_B = "[00AAFF]{0}[-]";
    public static string Str_COLOR_C = "[32F046]{0}[-]";
    public static string Str_COLOR_Prepare = "[FFF600]{0}[-]";

    //绿色底部通用颜色
    public static Color green_font_color = new Color(0x50 / 255f, 0x8C / 255f, 0x00 / 255f);

    //品质描边sprite的名字,1-4分别是绿、蓝、紫、橙
    public static string[] qualityOutlineSpriteNameArray = new string[]{
        "ui_component_0096",
        "ui_component_0097",
        "ui_component_0098",
        "ui_component_0099"};

    //品质头部的描边sprite名字
    public static string[] soulTopSpriteNameArray = new string[]{
        "hero_soul_outline_1", // 绿
			"hero_soul_outline_2", // 蓝
			"hero_soul_outline_3", // 紫
			"hero_soul_outline_4" // 橙
    };

    //品质底部的背景sprite名字
    public static string[] soulBottomSpriteNameArray = new string[]{
        "hero_soul_bg_1", // 绿
			"hero_soul_bg_2", // 蓝
			"hero_soul_bg_3", // 紫
			"hero_soul_bg_4" // 橙
    };

    //道具顶部的品质颜色
    public static Color[] propItemTopColorArray = new Color[4];
    //道具底部的品质颜色
    public static Color[] propItemBottomColorArray = new Color[4];
    //武将进化一次装饰的sprite名字
    public static string[] evolutionOnceDecorationSpriteNameArray = new string[]{
        "hero_evolution_once_decoration_1", // 绿
			"hero_evolution_once_decoration_2", // 蓝
			"hero_evolution_once_decoration_3", // 紫
			"hero_evolution_once_decoration_4" // 橙
    };

    //武将进化两次的装饰的sprite名字
    public static string[] evolutionTwiceDexorationSpriteNameArray = new string[]{
        "hero_evolution_twice_decoration_1", // 绿
			"hero_evolution_twice_decoration_2", // 蓝
			"hero_evolution_twice_decoration_3", // 紫
			"hero_evolution_twice_decoration_4" // 橙
    };
    #endregion
    /// <summary>
    /// pk阵上武将的最大数
    /// </summary>
    public static int PK_ARMY_MAX_COUNT = 5;
    public static int PK_ARMY_HERO_MAX_COUNT = 4;
    public static int MONTH_CARD_RECHARGE_ID = 2001;
    /// <summary>
    /// 季度卡充值ID
    /// </summary>
    public static int MONTH_CARD_RECHARGE_ID2 = 2002;
    public static int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_1 = 3001;
    public static int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_2 = 3002;
    public static int NEW_PLAYER_GIFT_BAG_RECHARGE_ID_3 = 3003;
    public static bool CDKEY_SWITCH = true;

    //资源竞技可抢夺资源线
    public static int TAX_AVAILABLE_ROBBER_THRESHOLD = 0;
    public static int SECRET_SHOP_STATIC_VIP_LEVEL = 8;
    /// <summary>
    /// Arena counts default to 0 and are set from the arenaPkNum and arenaResetNum keys, which
    /// SyncGlobalData reads unconditionally.
    /// </summary>
    public static int TOURNAMENT_FIGHT_COUNT_MAX = 0;
    public static int TOURNAMENT_RESET_COUNT_MAX = 0;
    public static int MAX_SOLDIER_TRAIN_LEVEL = 40;
    public static int MAX_HERO_LEVEL = 60;
    public static int MAX_BUILDING_LEVEL = 50;
    /// <summary>
    /// The capacity of 3 is only an initial size. SyncGlobalData appends three or four unlock
    /// levels, and TranslateSkillIndexToUnlockedLevel reads them by position.
    /// </summary>
    public static List<int> HERO_SKILL_UNLOCKED_LEVEL_LIST = new List<int>(3);

    public static int HERO_START_TRAIN_LEVEL = 30; //武将能训练兵种的等级
    public static long SECRET_SHOP_DURATION = 3600000;

    public static int ENABLE_FAMILY_TEAM = 0;
    public static int ENTER_FAMILY_LEVEL = 2; //家族战开启等级
    public static int AC_SEND_TROOP_COUNT_MAX = 1; //进攻城池一次可派出部队数
    public static int AC_GATE_ATTACK_TROOP_COUNT_MAX = 40; //攻城战进攻方部队数量上限
    public static int AC_GATE_DEFENCE_TROOP_COUNT_MAX = 20; //攻城战防守方部队数量上限
    public static int TIGER_MACHINE_AP_CONSUMPTION = 3; //进攻随机城
    public static int EANBLE_OUTLOG = 0; //是否输出日志到设备
    public static int CREATE_FAMILY_COST = 500; //创建家族费用
    public static int CHANGE_FAMILY_NAME_COST = 500; //改变家族名字费用
    public static int TRADER_PRICE_PARAM = 10; //商人价格系数
    public static int TRADER_BUY_MAX = 10;
    public static int SECRET_SHOP_PRICE_PARM = 10; //商店价格系数
    public static int SECRET_SHOP_BUY_MAX = 10;
    public static int ENABLE_WX_SHARE = 1;
    public static int VIP_JUMP_WAR = 4; //跳过战斗vip等级
    public static int VIP_AUTO_STROLL = 5; //自动巡城vip等级
    public static int VIP_FAST_RECRUIT = 6; //一招vip等级
    public static int AUTO_TIGER_MACHINE_CITY_LEVEL = 7; //自动击破等级
    public static int FAMILY_SHOP_REFRESH_COST = 10; //家族商店刷新代价
    public static int FAMILY_SHOP_REFRESH_COST_ADD = 0; //家族商店刷新代价递增
    public static int MONEY_PACKET_VIP_LEVEL = 6; //资源红包vip等级

    public static int GROW_FUND_YB_PRICE = 0; //成长基金价格
    public static int GROW_FUND_NEED_VIP_LEVEL = 0; //开启成长基金需要到达的最低vip等级

    public static int MAX_EVOLVE_LEVEL = 2;

    /// <summary>
    /// Chat limits are overwritten by the matching max...ChatDataCount keys when those keys are
    /// present.
    /// </summary>
    public static int MAX_WORLD_CHAT_DATA_COUNT = 50;
    public static int MAX_PRIVATE_CHAT_DATA_COUNT = 50;
    public static int MAX_OVERSEA_CHAT_DATA_COUNT = 50;
    public static int MAX_OVERSEA_PRIVATE_CHAT_DATA_COUNT = 50;

    public static int WORLD_CHAT_UNLOCK_LEVEL = 4;

    public static int HERO_PAY_MIN_JIFEN = 300;

    // used for general attack
    public static int MAX_PRE_ATTACK_CITY_FIGHT_COUNT = 3;
    public static int MAX_HERO_GROUP_COUNT = 5; // 玩家最大武将组数

    public static int MAX_BUILDING_HERO_GROUP_COUNT = 1; // 公共建筑最大武将组数

    public static int SACRIFICE_HERO_SOUL_COUNT = 1; // 祭坛武将最小数量
    public static int SACRIFICE_CHECK_INTERVAL = 3; // 离开祭坛玩法后的检测时间

    //新阵营系统参数
    public static int factionTroopCreatePrice = 100; // 单价
    public static int factionBuffPrice = 100; // 单价
    public static int factionBuffTotal = 0;

    public static int factionCycleMove = 3000; // ms
    public static int factionCycleRest = 600; // ms

    public static int factionMinPower = 300; // 战力

    public static int maxInviteNumberPerDay = 10; // 每天最多发出的邀请数量
    /// <summary>
    /// Overwritten through Convert.ToBoolean when enableFacebook is present, so the JSON may hold a
    /// boolean, the text true or false, or a number where nonzero means true.
    /// </summary>
    public static bool ENABLE_FACEBOOK = true; // 是否启用facebook功能
    public static int OVERSEA_FACTION_LEVEL = 7; // 境外家族开启等级

    public static int FB_INVITE_REWARD_AP = 10; //邀请奖励活力

    public static int FAMILY_FIGHT_TEAM_MAX_LOG = 5; //家族战日志历史显示条目上限
    public static int FAMILY_PET_UNLOCK_HALO_LEVEL = 10; //家族是解锁家族神兽光环的家族等级
    public static int FAMILY_PET_UNLOCK_SKILL_LEVEL = 20; //家族是解锁家族神兽技能的家族等级
    public static int FAMILY_PET_EVOLVE_SKILL_LEVEL = 30; //家族是进化家族神兽技能的家族等级
    public static int FAMILY_PET_MAX_LEVEL = 30;
    public static int FAMILY_PET_HALO_DURATION = 24;
    public static int FACTION_BATTLE_BARN_BUFF_BASIC = 50; //振董仓的buff基础加成
    public static int ARENA_GROUND_MAX_RANK = 4;
    public static int MIN_BAT_CHANGE_COST = 30;

    public static int RESET_RELIC_EXPLORATION_COUNT = 0;
    public static int RELIC_EXPLORATION_RESET_MAX = 3;
    public static int RELIC_EXPLORATION_STEP_MAX = 30;

    //每个家族竞技场城池的攻防兵数量
    public static int FAMILY_ARENA_ARMY_COUNT = 10;

    //元宝赠送开关
    public static int YUANBAO_GIFT_ENABLE = 0;

    //标准家族战争时间表达式
    public static string FAMILY_TEAM_TIME = string.Empty;
    //家族战争志愿兵分配时间表达式
    public static string FAMILY_FIGHT_TEAM_TIME = string.Empty;

    /// <summary>
    /// Lookup tables with one entry per local hour 0 to 23. The entry for an hour is the start (or
    /// end) hour of the first window starting later than that hour, wrapping to the next day. They
    /// start empty and are filled by Initialize or ProcessFamilyTime; indexing them before either
    /// has run throws, because the hour is out of range.
    /// </summary>
    private static List<int> familyTeamStartHourList = new List<int>();
    private static List<int> familyTeamEndHourList = new List<int>();

    /// <summary>
    /// Same layout for the fight team schedule, which the timestamp helpers below also convert into
    /// millisecond stamps.
    /// </summary>
    private static List<int> familyFightTeamEndHourList = new List<int>();
    private static List<int> familyFightTeamStartHourList = new List<int>();

    /// <summary>
    /// One-time setup. It counts localization key families, fills the hour tables with a first
    /// default schedule and assigns the colour arrays that carry alpha. Each step increments or
    /// appends rather than resetting, so the results assume the fields still hold their initial
    /// values.
    /// </summary>
    public static void Initialize()
    {
        // One stop flag per key family; a family stops counting at its first missing index.
        bool eventHero1notFound = false;
        bool eventHero2notFound = false;
        bool eventHero3notFound = false;
        bool eventResource1notFound = false;
        bool eventResource2notFound = false;
        bool eventProp1notFound = false;
        bool eventRobber1notFound = false;
        bool eventRobber2notFound = false;
        bool eventNothing1notFound = false;
        bool eventCollection1notFound = false;
        bool eventComplete1notFound = false;
        bool eventTask1notFound = false;
        bool eventDiscount1notFound = false;
        bool eventKillRobber1notFound = false;
        bool eventTaxNote1notFound = false;
        bool eventTaxNote2notFound = false;
        bool eventWelcomeNotFound = false;
        bool eventSecretShopnotFound = false;
        // Probes indexes 1 to 998. For each family the count stops at the first gap: if
        // event_bandit_1 to event_bandit_3 exist and event_bandit_4 does not,
        // LOC_EVENT_ROBBER_MAX_NUMBER ends at 3, even when event_bandit_5 exists.
        for (int i = 1; i < 999; i++)
        {
            // Keys for all families are built on every pass, including families that have already
            // stopped counting.
            string heroGetKey = string.Format("event_hero_get_{0}", i);
            string heroOwnKey = string.Format("event_hero_own_{0}", i);
            string heroUpgradeKey = string.Format("event_hero_upgrade_{0}", i);
            string resourceGetKey = string.Format("event_resource_get_{0}", i);
            string resourceGetDoubleKey = string.Format("event_resource_get_double_{0}", i);
            string propGetKey = string.Format("event_prop_get_{0}", i);
            string banditKey = string.Format("event_bandit_{0}", i);
            string nothingKey = string.Format("event_nothing_{0}", i);
            string collectionKey = string.Format("event_collection_{0}", i);
            string completeKey = string.Format("event_complete_{0}", i);
            string taskKey = string.Format("event_task_{0}", i);
            string marketKey = string.Format("event_market_{0}", i);
            string knightErrantKey = string.Format("event_knighterrant_{0}", i);
            string taxNote3Key = string.Format("tax_note3_{0}", i);
            string taxNote4Key = string.Format("tax_note4_{0}", i);
            string welcomeContentKey = string.Format("welcome_content_{0}", i);
            string secretShopKey = string.Format("event_secret_shop_{0}", i);
            if (!eventHero1notFound)
            {
                if (LocalizationTool.HasKey(heroGetKey))
                    LOC_EVENT_HERO_GET_MAX_NUMBER++;
                else
                    eventHero1notFound = true;
            }
            if (!eventHero2notFound)
            {
                if (LocalizationTool.HasKey(heroOwnKey))
                    LOC_EVENT_HERO_OWN_MAX_NUMBER++;
                else
                    eventHero2notFound = true;
            }
            if (!eventHero3notFound)
            {
                if (LocalizationTool.HasKey(heroUpgradeKey))
                    LOC_EVENT_HERO_UPGRADE_MAX_NUMBER++;
                else
                    eventHero3notFound = true;
            }
            if (!eventResource1notFound)
            {
                if (LocalizationTool.HasKey(resourceGetKey))
                    LOC_EVENT_RESOURCE_GET_MAX_NUMBER++;
                else
                    eventResource1notFound = true;
            }
            if (!eventResource2notFound)
            {
                if (LocalizationTool.HasKey(resourceGetDoubleKey))
                    LOC_EVENT_RESOURCE_GET2_MAX_NUMBER++;
                else
                    eventResource2notFound = true;
            }
            if (!eventProp1notFound)
            {
                if (LocalizationTool.HasKey(propGetKey))
                    LOC_EVENT_PROP_GET_MAX_NUMBER++;
                else
                    eventProp1notFound = true;
            }
            if (!eventRobber1notFound)
            {
                if (LocalizationTool.HasKey(banditKey))
                    LOC_EVENT_ROBBER_MAX_NUMBER++;
                else
                    eventRobber1notFound = true;
            }
            if (!eventSecretShopnotFound)
            {
                if (LocalizationTool.HasKey(secretShopKey))
                    LOC_EVENT_SECRET_SHOP_MAX_NUMBER++;
                else
                    eventSecretShopnotFound = true;
            }
            if (!eventNothing1notFound)
            {
                if (LocalizationTool.HasKey(nothingKey))
                    LOC_EVENT_NOTHING_MAX_NUMBER++;
                else
                    eventNothing1notFound = true;
            }
            if (!eventCollection1notFound)
            {
                if (LocalizationTool.HasKey(collectionKey))
                    LOC_EVENT_COLLECTION_MAX_NUMBER++;
                else
                    eventCollection1notFound = true;
            }
            if (!eventComplete1notFound)
            {
                if (LocalizationTool.HasKey(completeKey))
                    LOC_EVENT_COMPLETE_MAX_NUMBER++;
                else
                    eventComplete1notFound = true;
            }
            if (!eventTask1notFound)
            {
                if (LocalizationTool.HasKey(taskKey))
                    LOC_EVENT_GOT_TASK_MAX_NUMBER++;
                else
                    eventTask1notFound = true;
            }
            if (!eventDiscount1notFound)
            {
                if (LocalizationTool.HasKey(marketKey))
                    LOC_EVENT_DISCOUNT_MAX_NUMBER++;
                else
                    eventDiscount1notFound = true;
            }
            if (!eventKillRobber1notFound)
            {
                if (LocalizationTool.HasKey(knightErrantKey))
                    LOC_EVENT_KILL_ROBBER_MAX_NUMBER++;
                else
                    eventKillRobber1notFound = true;
            }
            if (!eventTaxNote1notFound)
            {
                if (LocalizationTool.HasKey(taxNote3Key))
                    LOC_TAX_NOTE3_MAX_NUMBER++;
                else
                    eventTaxNote1notFound = true;
            }
            if (!eventTaxNote2notFound)
            {
                if (LocalizationTool.HasKey(taxNote4Key))
                    LOC_TAX_NOTE4_MAX_NUMBER++;
                else
                    eventTaxNote2notFound = true;
            }
            if (!eventWelcomeNotFound)
            {
                if (LocalizationTool.HasKey(welcomeContentKey))
                    LOC_WELCOME_MAX_NUMBER++;
                else
                    eventWelcomeNotFound = true;
            }
            // The loop breaks early once every family has hit a gap.
            if (eventHero1notFound && eventHero2notFound != false
                && eventHero3notFound != false && eventResource1notFound != false
                && eventResource2notFound != false && eventRobber1notFound != false
                && eventNothing1notFound != false && eventCollection1notFound != false
                && eventComplete1notFound != false && eventTask1notFound != false
                && eventDiscount1notFound != false && eventKillRobber1notFound != false
                && eventTaxNote1notFound != false && eventTaxNote2notFound != false
                && eventWelcomeNotFound != false && eventProp1notFound != false
                && eventSecretShopnotFound != false)
            {

                // The check covers all 17 flags that the counting blocks set. The loop therefore
                // ends on the first pass where the last still-counting family hits its gap. When
                // no keys exist at all, that is the pass for index 1.
                break;
            }
        }

        #region 家族战争时间数组初始化
        // First default family team table, 24 entries: hours 0–12 give 13, hours 13–17 give 18,
        // hours 18–22 give 23, and hour 23 wraps to the next day's 13. SyncGlobalData later clears
        // and rebuilds these tables, and its built-in fallback uses 19 instead of 18.
        for (int i = 0; i < 13; i++) { familyTeamStartHourList.Add(13); }
        for (int i = 13; i < 18; i++) { familyTeamStartHourList.Add(18); }
        for (int i = 18; i < 23; i++) { familyTeamStartHourList.Add(23); }
        familyTeamStartHourList.Add(13);

        // Matching end hours: 16, then 21, then 2 for the window starting at 23, which ends after
        // midnight, and 16 again for hour 23.
        for (int i = 0; i < 13; i++) { familyTeamEndHourList.Add(16); }
        for (int i = 13; i < 18; i++) { familyTeamEndHourList.Add(21); }
        for (int i = 18; i < 23; i++) { familyTeamEndHourList.Add(2); }
        familyTeamEndHourList.Add(16);


        // The fight team table has no late window. Hours 18–23 all wrap to the next day's 13, so
        // 13 + 5 + 6 entries make 24.
        for (int i = 0; i < 13; i++) { familyFightTeamStartHourList.Add(13); }
        for (int i = 13; i < 18; i++) { familyFightTeamStartHourList.Add(18); }
        for (int i = 18; i < 24; i++) { familyFightTeamStartHourList.Add(13); }

        // End hours pair with the starts above as 16, 21 and 16.
        for (int i = 0; i < 13; i++) { familyFightTeamEndHourList.Add(16); }
        for (int i = 13; i < 18; i++) { familyFightTeamEndHourList.Add(21); }
        for (int i = 18; i < 24; i++) { familyFightTeamEndHourList.Add(16); }
        #endregion

        #region 初始化战利品颜色与边框颜色
        // Indexes 0–3 follow green, blue, purple and orange, as in the sprite name arrays. Each
        // call passes its own alpha byte, so any colour whose fourth byte is below 0xFF is partly
        // transparent.
        propItemTopColorArray[0] = ColorByteToFloat(0xF2, 0xDF, 0x9E, 0x20); // 绿
        propItemTopColorArray[1] = ColorByteToFloat(0xC7, 0xf8, 0xFF, 0x23); // 蓝
        propItemTopColorArray[2] = ColorByteToFloat(0xFF, 0xC9, 0xF0, 0x2a); // 紫
        propItemTopColorArray[3] = ColorByteToFloat(0xE1, 0xD2, 0x93, 0xd7); // 橙

        propItemBottomColorArray[0] = ColorByteToFloat(0x7A, 0xCA, 0x1E, 0x86); // 绿
        propItemBottomColorArray[1] = ColorByteToFloat(0x45, 0x5B, 0x76, 0x86); // 蓝
        propItemBottomColorArray[2] = ColorByteToFloat(0xAB, 0x03, 0x2B, 0x73); // 紫
        propItemBottomColorArray[3] = ColorByteToFloat(0xF8, 0xBA, 0x16, 0xFF); // 橙

        heroFillTopColorArray[0] = ColorByteToFloat(0xB9, 0xE4, 0xBB, 0xFF); // 绿
        heroFillTopColorArray[1] = ColorByteToFloat(0xF4, 0xF4, 0xF4, 0xFF); // 蓝
        heroFillTopColorArray[2] = ColorByteToFloat(0xF4, 0xF4, 0xF4, 0xFF); // 紫
        heroFillTopColorArray[3] = ColorByteToFloat(0xF4, 0xF4, 0xF4, 0xFF); // 橙

        heroFillBottomColorArray[0] = ColorByteToFloat(0xC6, 0xF9, 0x95, 0xFF); // 绿
        heroFillBottomColorArray[1] = ColorByteToFloat(0x95, 0xBF, 0xF9, 0xFF); // 蓝
        heroFillBottomColorArray[2] = ColorByteToFloat(0xF0, 0x95, 0xF9, 0xFF); // 紫
        heroFillBottomColorArray[3] = ColorByteToFloat(0xFF, 0xA4, 0x00, 0xFF); // 橙

        heroEvoDecorationColorArray[0] = ColorByteToFloat(0x5A, 0xAD, 0x38, 0x59); // 绿
        heroEvoDecorationColorArray[1] = ColorByteToFloat(0x5E, 0xA3, 0xE0, 0x80); // 蓝
        heroEvoDecorationColorArray[2] = ColorByteToFloat(0xF1, 0x69, 0xF9, 0x6F); // 紫
        heroEvoDecorationColorArray[3] = ColorByteToFloat(0xFF, 0xA4, 0x69, 0x82); // 橙
        #endregion
    }
    /// <summary>
    /// Returns how many heroes a city of the given level may deploy. A non-null level table entry
    /// wins through its DeployLimit. Otherwise fixed tiers apply: below 1 gives 0, 1–2 give 1, 3–4
    /// give 2, 5–6 give 3, 7–9 give 4, and 10 or more give 5. For example, level 8 with no table
    /// entry gives 4.
    /// </summary>
    public static int CityLevelToHeroMaxCount(int whichLevel)
    {
        var data = DataManager.GetCityLevelData(whichLevel);
        if (data != null)
        {
            return data.DeployLimit;
        }

        // These tiers are a fallback only. A table entry's DeployLimit is returned as is, even
        // zero, and is never compared against them.
        if (whichLevel < 1)
        {
            return 0;
        }
        if (whichLevel < 3)
        {
            return 1;
        }
        else if (whichLevel < 5)
        {
            return 2;
        }
        else if (whichLevel < 7)
        {
            return 3;
        }
        else if (whichLevel < 10)
        {
            return 4;
        }
        else
        {
            return 5;
        }
    }

    /// <summary>
    /// Prices skipping a wait of time seconds in three linear bands, split at 60, 3600 and 86400;
    /// each result is rounded, then doubled. At 3600 the first band gives round(3540/186 + 1) = 20,
    /// the second band's starting value. At 86400 the second band gives round(82800/345 + 20) =
    /// 260, where the third band starts. For example, 7200 gives round(3600/345 + 20) = 30,
    /// returned as 60.
    /// </summary>
    public static int TimeToDiamondCost(float time)
    {
        int cost = 0;
        // The free threshold is the resource refresh interval, so changing that constant also
        // moves where the first band starts.
        if (time <= RESOURCE_REFRESH_INTERVAL)
        {
            cost = 0;
        }
        else if (time <= 3600)
        {
            // (time - 1min) / 3.1min + 1
            cost = Mathf.RoundToInt((time - RESOURCE_REFRESH_INTERVAL) / 186f + 1);
        }
        else if (time <= 86400)
        {
            // (time - 1hour) / 5.75min + 20
            cost = Mathf.RoundToInt((time - 3600) / 345f + 20);
        }
        else
        {
            // (time - 1day) / 11.666667min + 260
            cost = Mathf.RoundToInt((time - 86400) / 700f + 260);
        }

        // Doubling happens after rounding, so every returned cost is even.
        return cost * 2;
    }

    /// <summary>
    /// Applies server settings. The first keys (AP values, tax cycles, the first three skill unlock
    /// levels, cdkeySwitch, helpSubRobberMax, vipOpenMysticShop and the two arena counts) are read
    /// with no presence check. Every later key is optional. Values go through Convert, so JSON
    /// numbers parsed as any numeric type are accepted. ProcessFamilyTime must stay last, because
    /// it parses the two time strings read just before it.
    /// </summary>
    public static void SyncGlobalData(JsonObject globalData)
    {
        AP_MAX = System.Convert.ToInt32(globalData["apMax"]);
        BUY_AP_PRICE_PARAM = Convert.ToInt32(globalData["apPriceParam"]);

        AP_COST_OF_STROLL = Convert.ToInt32(globalData["apStrollCut"]);
        AP_COST_OF_ROBBER = Convert.ToInt32(globalData["apRobberCut"]);
        AP_COST_OF_INVADE = Convert.ToInt32(globalData["apInvadeCut"]);
        AP_RECOVER_INTERVAL = Convert.ToInt32(globalData["apRecoverCycle"]);

        COLLECT_TAX_INTERVAL_OLD = Convert.ToSingle(globalData["taxCollectCycle"]);
        COLLECT_TAX_INTERVAL = Convert.ToSingle(globalData["levyInterval"]);


        // Unlock levels are appended to whatever the list already holds. After one sync the list
        // has three entries, or four with heroSkillUnlock4, and a further sync adds entries after
        // them instead of replacing them.
        HERO_SKILL_UNLOCKED_LEVEL_LIST.Add(Convert.ToInt32(globalData["heroSkillUnlock1"]));
        HERO_SKILL_UNLOCKED_LEVEL_LIST.Add(Convert.ToInt32(globalData["heroSkillUnlock2"]));
        HERO_SKILL_UNLOCKED_LEVEL_LIST.Add(Convert.ToInt32(globalData["heroSkillUnlock3"]));
        // The fourth level is optional; without it, index 3 falls through to the 999 default in
        // TranslateSkillIndexToUnlockedLevel.
        if (globalData.ContainsKey("heroSkillUnlock4"))
        {
            HERO_SKILL_UNLOCKED_LEVEL_LIST.Add(Convert.ToInt32(globalData["heroSkillUnlock4"]));
        }

        // Only the value 1 turns the switch on; any other number turns it off.
        CDKEY_SWITCH = Convert.ToInt32(globalData["cdkeySwitch"]) == 1;
        TAX_AVAILABLE_ROBBER_THRESHOLD = Convert.ToInt32(globalData["helpSubRobberMax"]);

        SECRET_SHOP_STATIC_VIP_LEVEL = Convert.ToInt32(globalData["vipOpenMysticShop"]);
        TOURNAMENT_FIGHT_COUNT_MAX = Convert.ToInt32(globalData["arenaPkNum"]);
        TOURNAMENT_RESET_COUNT_MAX = Convert.ToInt32(globalData["arenaResetNum"]);

        // From here on, an absent key keeps the field's current value, which on the first sync is
        // its declared default.
        if (globalData.ContainsKey("familyTeamSwitch"))
            ENABLE_FAMILY_TEAM = System.Convert.ToInt32(globalData["familyTeamSwitch"]);

        if (globalData.ContainsKey("outLogSwitch"))
        {
            EANBLE_OUTLOG = System.Convert.ToInt32(globalData["outLogSwitch"]);
            // Only a nonzero switch calls EnableOutLog. Zero stores the value but calls nothing.
            if (EANBLE_OUTLOG != 0)
            {
                CellPhoneOutLog.EnableOutLog();
            }
        }

        if (globalData.ContainsKey("teamCreateYB"))
            CREATE_FAMILY_COST = System.Convert.ToInt32(globalData["teamCreateYB"]);

        if (globalData.ContainsKey("teamRenameYB"))
            CHANGE_FAMILY_NAME_COST = System.Convert.ToInt32(globalData["teamRenameYB"]);

        if (globalData.ContainsKey("maxBuildLevel"))
            MAX_BUILDING_LEVEL = System.Convert.ToInt32(globalData["maxBuildLevel"]);

        if (globalData.ContainsKey("maxHeroLevel"))
            MAX_HERO_LEVEL = System.Convert.ToInt32(globalData["maxHeroLevel"]);

        if (globalData.ContainsKey("maxSoldierLevel"))
            MAX_SOLDIER_TRAIN_LEVEL = System.Convert.ToInt32(globalData["maxSoldierLevel"]);

        if (globalData.ContainsKey("atkCitySendMax"))
            AC_SEND_TROOP_COUNT_MAX = System.Convert.ToInt32(globalData["atkCitySendMax"]);

        if (globalData.ContainsKey("randomAPConsume"))
            TIGER_MACHINE_AP_CONSUMPTION = System.Convert.ToInt32(globalData["randomAPConsume"]);

        if (globalData.ContainsKey("traderPriceParam"))
            TRADER_PRICE_PARAM = System.Convert.ToInt32(globalData["traderPriceParam"]);

        if (globalData.ContainsKey("traderBuyMax"))
            TRADER_BUY_MAX = System.Convert.ToInt32(globalData["traderBuyMax"]);

        if (globalData.ContainsKey("mysticPriceParam"))
            SECRET_SHOP_PRICE_PARM = System.Convert.ToInt32(globalData["mysticPriceParam"]);

        if (globalData.ContainsKey("mysticBuyMax"))
            SECRET_SHOP_BUY_MAX = System.Convert.ToInt32(globalData["mysticBuyMax"]);

        if (globalData.ContainsKey("vipJumpWar"))
            VIP_JUMP_WAR = System.Convert.ToInt32(globalData["vipJumpWar"]);

        if (globalData.ContainsKey("vipAutoStroll"))
            VIP_AUTO_STROLL = System.Convert.ToInt32(globalData["vipAutoStroll"]);

        if (globalData.ContainsKey("vipFastRecruit"))
            VIP_FAST_RECRUIT = System.Convert.ToInt32(globalData["vipFastRecruit"]);

        if (globalData.ContainsKey("autoTigerMachineCityLevel"))
            AUTO_TIGER_MACHINE_CITY_LEVEL = System.Convert.ToInt32(globalData["autoTigerMachineCityLevel"]);

        if (globalData.ContainsKey("familyShopRefreshCost"))
            FAMILY_SHOP_REFRESH_COST = System.Convert.ToInt32(globalData["familyShopRefreshCost"]);

        if (globalData.ContainsKey("familyShopRefreshCostAdd"))
            FAMILY_SHOP_REFRESH_COST_ADD = System.Convert.ToInt32(globalData["familyShopRefreshCostAdd"]);

        if (globalData.ContainsKey("siegeAttackMax"))
            AC_GATE_ATTACK_TROOP_COUNT_MAX = System.Convert.ToInt32(globalData["siegeAttackMax"]);

        if (globalData.ContainsKey("siegeDefendMax"))
            AC_GATE_DEFENCE_TROOP_COUNT_MAX = System.Convert.ToInt32(globalData["siegeDefendMax"]);

        // Read as a 64-bit value to match the long field.
        if (globalData.ContainsKey("mysticShopDuration"))
            SECRET_SHOP_DURATION = System.Convert.ToInt64(globalData["mysticShopDuration"]);

        if (globalData.ContainsKey("wxShare"))
            ENABLE_WX_SHARE = System.Convert.ToInt32(globalData["wxShare"]);

        if (globalData.ContainsKey("heroPayMinJifen"))
            HERO_PAY_MIN_JIFEN = System.Convert.ToInt32(globalData["heroPayMinJifen"]);

        if (globalData.ContainsKey("growFundYB"))
            GROW_FUND_YB_PRICE = System.Convert.ToInt32(globalData["growFundYB"]);

        if (globalData.ContainsKey("growFundVIP"))
            GROW_FUND_NEED_VIP_LEVEL = System.Convert.ToInt32(globalData["growFundVIP"]);

        if (globalData.ContainsKey("moneyPacketVIP"))
            MONEY_PACKET_VIP_LEVEL = System.Convert.ToInt32(globalData["moneyPacketVIP"]);

        if (globalData.ContainsKey("maxWorldChatDataCount"))
            MAX_WORLD_CHAT_DATA_COUNT = System.Convert.ToInt32(globalData["maxWorldChatDataCount"]);

        if (globalData.ContainsKey("worldChatUnlockLevel"))
            WORLD_CHAT_UNLOCK_LEVEL = System.Convert.ToInt32(globalData["worldChatUnlockLevel"]);

        if (globalData.ContainsKey("maxPrivateChatDataCount"))
            MAX_PRIVATE_CHAT_DATA_COUNT = System.Convert.ToInt32(globalData["maxPrivateChatDataCount"]);

        if (globalData.ContainsKey("maxOverseaChatDataCount"))
            MAX_OVERSEA_CHAT_DATA_COUNT = System.Convert.ToInt32(globalData["maxOverseaChatDataCount"]);

        if (globalData.ContainsKey("maxOverseaPrivateChatDataCount"))
            MAX_OVERSEA_PRIVATE_CHAT_DATA_COUNT = System.Convert.ToInt32(globalData["maxOverseaPrivateChatDataCount"]);

        if (globalData.ContainsKey("teamMinLv"))
            ENTER_FAMILY_LEVEL = System.Convert.ToInt32(globalData["teamMinLv"]);

        if (globalData.ContainsKey("numSiegePK"))
            MAX_PRE_ATTACK_CITY_FIGHT_COUNT = System.Convert.ToInt32(globalData["numSiegePK"]);

        if (globalData.ContainsKey("maxHeroGroupCount"))
            MAX_HERO_GROUP_COUNT = System.Convert.ToInt32(globalData["maxHeroGroupCount"]);

        if (globalData.ContainsKey("enableFacebook"))
            ENABLE_FACEBOOK = System.Convert.ToBoolean(globalData["enableFacebook"]);

        if (globalData.ContainsKey("factionTroopCreatePrice"))
            factionTroopCreatePrice = System.Convert.ToInt32(globalData["factionTroopCreatePrice"]);

        if (globalData.ContainsKey("factionBuffPrice"))
            factionBuffPrice = System.Convert.ToInt32(globalData["factionBuffPrice"]);

        if (globalData.ContainsKey("factionBuffTotal"))
            factionBuffTotal = System.Convert.ToInt32(globalData["factionBuffTotal"]);

        if (globalData.ContainsKey("factionCycleMove"))
            factionCycleMove = System.Convert.ToInt32(globalData["factionCycleMove"]);

        if (globalData.ContainsKey("factionCycleRest"))
            factionCycleRest = System.Convert.ToInt32(globalData["factionCycleRest"]);

        if (globalData.ContainsKey("factionMinPower"))
            factionMinPower = System.Convert.ToInt32(globalData["factionMinPower"]);

        if (globalData.ContainsKey("overseaFactionLevel"))
            OVERSEA_FACTION_LEVEL = System.Convert.ToInt32(globalData["overseaFactionLevel"]);

        if (globalData.ContainsKey("fbInviteRewardAP"))
            FB_INVITE_REWARD_AP = System.Convert.ToInt32(globalData["fbInviteRewardAP"]);

        if (globalData.ContainsKey("altarMinNum"))
            SACRIFICE_HERO_SOUL_COUNT = System.Convert.ToInt32(globalData["altarMinNum"]);

        if (globalData.ContainsKey("sacrificeCheckTime"))
            SACRIFICE_CHECK_INTERVAL = System.Convert.ToInt32(globalData["sacrificeCheckTime"]);

        if (globalData.ContainsKey("familyFightTeamMaxLog"))
            FAMILY_FIGHT_TEAM_MAX_LOG = System.Convert.ToInt32(globalData["familyFightTeamMaxLog"]);

        if (globalData.ContainsKey("familyPetUnlockHaloLevel"))
            FAMILY_PET_UNLOCK_HALO_LEVEL = System.Convert.ToInt32(globalData["familyPetUnlockHaloLevel"]);

        if (globalData.ContainsKey("familyPetUnlockSkillLevel"))
            FAMILY_PET_UNLOCK_SKILL_LEVEL = System.Convert.ToInt32(globalData["familyPetUnlockSkillLevel"]);

        if (globalData.ContainsKey("familyPetEvolveSkillLevel"))
            FAMILY_PET_EVOLVE_SKILL_LEVEL = System.Convert.ToInt32(globalData["familyPetEvolveSkillLevel"]);

        if (globalData.ContainsKey("family_pet_max_level"))
            FAMILY_PET_MAX_LEVEL = System.Convert.ToInt32(globalData["family_pet_max_level"]);

        if (globalData.ContainsKey("family_pet_halo_duration"))
            FAMILY_PET_HALO_DURATION = System.Convert.ToInt32(globalData["family_pet_halo_duration"]);

        if (globalData.ContainsKey("family_arena_army_count"))
            FAMILY_ARENA_ARMY_COUNT = System.Convert.ToInt32(globalData["family_arena_army_count"]);

        if (globalData.ContainsKey("yuanbaoGiftEnable"))
            YUANBAO_GIFT_ENABLE = System.Convert.ToInt32(globalData["yuanbaoGiftEnable"]);

        // When their keys are absent, the two time strings keep their previous values.
        // ProcessFamilyTime then reuses the earlier expression, or the empty default on the first
        // sync.
        if (globalData.ContainsKey("familyTeamTime"))
            FAMILY_TEAM_TIME = System.Convert.ToString(globalData["familyTeamTime"]);

        if (globalData.ContainsKey("familyFightTeamTime"))
            FAMILY_FIGHT_TEAM_TIME = System.Convert.ToString(globalData["familyFightTeamTime"]);

        // Must run after both time strings are read, since it rebuilds all four hour tables from
        // them.
        ProcessFamilyTime();
    }

    /// <summary>
    /// Maps a skill slot index to the hero level that unlocks it. Any index outside the list
    /// returns 999, which is above the default MAX_HERO_LEVEL of 60. That includes every index
    /// before SyncGlobalData fills the list, and index 3 when no fourth level was sent.
    /// </summary>
    public static int TranslateSkillIndexToUnlockedLevel(int index)
    {
        if (index >= 0 && index < HERO_SKILL_UNLOCKED_LEVEL_LIST.Count)
        {
            return HERO_SKILL_UNLOCKED_LEVEL_LIST[index];
        }
        else
        {
            return 999;
        }
    }

    /// <summary>
    /// Turns 0–255 channel bytes into Unity's 0–1 floats. For example, (0xFF, 0x80, 0, 255) gives
    /// (1, about 0.502, 0, 1). Alpha defaults to fully opaque.
    /// </summary>
    public static Color ColorByteToFloat(byte r, byte g, byte b, byte a = 255)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>
    /// Produces a non-negative 32-bit hash of str from its UTF-16 code units. The running hash is
    /// multiplied by a factor, and after each character that factor is itself multiplied by 378551;
    /// both products wrap on overflow in the default unchecked context. The final mask clears the
    /// sign bit, so the result lies in 0 to int.MaxValue. An empty string returns 0 and "A" returns
    /// 65. A null argument throws at str.Length.
    /// </summary>
    public static int GetStringHashCode(string str)
    {
        int MultipNum = 378551, intCode = 63689, hashCode = 0;

        for (int i = 0; i < str.Length; i++)
        {
            // This step uses the multiplier left by the previous character; the multiplier
            // advances only after it.
            hashCode = hashCode * intCode + System.Convert.ToInt32(str[i]);
            intCode *= MultipNum;
        }

        return hashCode & int.MaxValue;
    }

    /// <summary>
    /// Looks up the family team start hour by the local hour of a millisecond timestamp, so the
    /// list needs at least 24 entries. Under Initialize's table, a stamp at 14:30 local time gives
    /// 18.
    /// </summary>
    public static int TranslateTimeStampToFamilyTeamStartHour(long time)
    {
        DateTime localTime = StampToDateTime(time);
        return familyTeamStartHourList[localTime.Hour];
    }
    /// <summary>
    /// End hour counterpart. Under Initialize's table, a stamp at 20:00 local time gives 2, which
    /// falls on the following day.
    /// </summary>
    public static int TranslateTimeStampToFamilyTeamEndHour(long time)
    {
        DateTime localTime = StampToDateTime(time);
        return familyTeamEndHourList[localTime.Hour];
    }

    /// <summary>
    /// Same lookup against the fight team table.
    /// </summary>
    public static int TranslateTimeStampToFamilyFightTeamStartHour(long time)
    {
        DateTime localTime = StampToDateTime(time);
        return familyFightTeamStartHourList[localTime.Hour];
    }
    /// <summary>
    /// Converts the next fight team start into a local-time millisecond stamp. The start hour comes
    /// from the table. If the current local hour is earlier than it, the stamp is for today at that
    /// hour; otherwise it is for tomorrow, by adding 86400000 ms. With the built-in fallback table,
    /// 10:30 gives 13:00 today, 13:00 gives 19:00 today, and 20:00 gives 13:00 the next day.
    /// </summary>
    public static long TranslateTimeStampToFamilyFightTeamStartTimeStamp(long time)
    {
        DateTime localTime = StampToDateTime(time);
        int startHour = TranslateTimeStampToFamilyFightTeamStartHour(time);
        if (localTime.Hour < startHour)
        {
            // Subtracting the epoch shifted into local time reverses StampToDateTime, so the
            // result is on the same millisecond scale as the input.
            TimeSpan ts = new DateTime(localTime.Year, localTime.Month, localTime.Day, startHour, 0, 0) - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return Convert.ToInt64(ts.TotalMilliseconds);
        }
        else
        {
            // Builds today's date at the start hour, then adds one day's worth of milliseconds to
            // reach tomorrow.
            return (Convert.ToInt64((new DateTime(localTime.Year, localTime.Month, localTime.Day, startHour, 0, 0) - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalMilliseconds) + 86400000);
        }
    }

    public static int TranslateTimeStampToFamilyFightTeamEndHour(long time)
    {
        DateTime localTime = StampToDateTime(time);
        return familyFightTeamEndHourList[localTime.Hour];
    }

    /// <summary>
    /// Same today-or-tomorrow rule, applied to the end hour. With the fallback table, 14:00 gives
    /// 21:00 today and 22:00 gives 15:00 tomorrow.
    /// </summary>
    public static long TranslateTimeStampToFamilyFightTeamEndTimeStamp(long time)
    {
        DateTime localTime = StampToDateTime(time);
        int endHour = TranslateTimeStampToFamilyFightTeamEndHour(time);
        if (localTime.Hour < endHour)
        {
            TimeSpan ts = new DateTime(localTime.Year, localTime.Month, localTime.Day, endHour, 0, 0) - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return Convert.ToInt64(ts.TotalMilliseconds);
        }
        else
        {
            return (Convert.ToInt64((new DateTime(localTime.Year, localTime.Month, localTime.Day, endHour, 0, 0) - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalMilliseconds) + 86400000);
        }
    }

    /// <summary>
    /// Treats timeStamp as milliseconds since the Unix epoch; one millisecond is 10000 ticks of 100
    /// ns. The epoch is first shifted into the current time zone, so the returned DateTime reads as
    /// local clock time. For example, 3600000 gives one hour after the epoch expressed in local
    /// time.
    /// </summary>
    public static DateTime StampToDateTime(long timeStamp)
    {
        DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        return dateTimeStart.Add(new System.TimeSpan(timeStamp * 10000));
    }

    /// <summary>
    /// Rebuilds the two schedules in turn. An empty expression selects the built-in schedule. A
    /// non-empty one is parsed, and any exception is logged as a warning and replaced by the
    /// built-in schedule. A bad expression for one schedule therefore leaves the other unaffected.
    /// </summary>
    private static void ProcessFamilyTime()
    {
        if (String.IsNullOrEmpty(FAMILY_TEAM_TIME))
        {
            SetDefaultFamilyTeamSchedule();
        }
        else
        {
            // ProcessTimeExpression clears the target lists only after every entry has parsed. A
            // malformed entry throws before the tables are touched, and the default schedule then
            // replaces them.
            try
            {
                ProcessTimeExpression(FAMILY_TEAM_TIME, familyTeamStartHourList, familyTeamEndHourList);
            }
            catch (Exception e)
            {
                Debug.LogWarning("解析FAMILY_TEAM_TIME异常，将使用默认参数," + e.ToString());
                SetDefaultFamilyTeamSchedule();
            }
        }


        if (String.IsNullOrEmpty(FAMILY_FIGHT_TEAM_TIME))
        {
            SetDefaultFamilyFightTeamSchedule();
        }
        else
        {

            try
            {
                ProcessTimeExpression(FAMILY_FIGHT_TEAM_TIME, familyFightTeamStartHourList, familyFightTeamEndHourList);
            }
            catch (Exception e)
            {
                Debug.LogWarning("解析FAMILY_FIGHT_TEAM_TIME异常，将使用默认参数," + e.ToString());
                SetDefaultFamilyFightTeamSchedule();
            }

        }

    }

    /// <summary>
    /// Parses bracketed start,end hour pairs separated by '|', such as "[13,15] | [19,21]", into
    /// 24-entry lookup tables. Brackets are stripped and each pair is split on the comma, so only
    /// the first two numbers of a pair are used. Starts and ends are sorted separately, so the n-th
    /// smallest start is paired with the n-th smallest end. A pair keeps its meaning only when ends
    /// rise in the same order as starts.
    /// </summary>
    private static void ProcessTimeExpression(string timeExp, List<int> fillStartTimeList, List<int> fillEndTimeList)
    {
        // Removing spaces makes "[13, 15]" and "[13,15]" parse the same.
        timeExp = timeExp.Replace(" ", String.Empty);
        var times = timeExp.Split('|');
        if (times != null && times.Length > 0)
        {
            var timeStart = new List<int>();
            var timeEnd = new List<int>();
            for (var i = 0; i < times.Length; i++)
            {
                var t = times[i].Replace("[", String.Empty).Replace("]", String.Empty).Split(',');
                // A non-numeric value throws FormatException, and a pair without a comma throws
                // IndexOutOfRangeException at t[1]; ProcessFamilyTime catches both.
                var s = Convert.ToInt32(t[0]);
                var e = Convert.ToInt32(t[1]);
                timeStart.Add(s);
                timeEnd.Add(e);
            }
            timeStart.Sort(SortIntInc);
            timeEnd.Sort(SortIntInc);

            fillStartTimeList.Clear();
            fillEndTimeList.Clear();
            // Each start claims every hour from the previous start up to itself, exclusive.
            // Tracing "[13,15]|[19,21]": hours 0–12 get 13/15 and hours 13–18 get 19/21, giving 19
            // entries.
            var lastTimePoint = 0;
            for (var i = 0; i < timeStart.Count; i++)
            {
                // When two starts are equal, this loop adds nothing for the second one, so its end
                // never appears in the table.
                for (var k = lastTimePoint; k < timeStart[i]; k++)
                {
                    fillStartTimeList.Add(timeStart[i]);
                    fillEndTimeList.Add(timeEnd[i]);
                }
                lastTimePoint = timeStart[i];
            }
            // Hours after the last start wrap to the first window of the next day. In the trace
            // above, hours 19–23 receive 13/15, bringing the total to 24; this is the same table
            // SetDefaultFamilyFightTeamSchedule builds.
            if (fillStartTimeList.Count < 24)
            {
                var fillCount = 24 - fillStartTimeList.Count;
                for (var i = 0; i < fillCount; i++)
                {
                    fillStartTimeList.Add(timeStart[0]);
                    fillEndTimeList.Add(timeEnd[0]);
                }
            }
        }
    }

    /// <summary>
    /// Built-in family team schedule, used when the expression is empty or fails to parse. Hours
    /// 0–12 give 13/15, hours 13–18 give 19/21, hours 19–22 give 23 with an end of 1 after
    /// midnight, and hour 23 wraps to 13/15; 13 + 6 + 4 + 1 = 24 entries.
    /// </summary>
    private static void SetDefaultFamilyTeamSchedule()
    {
        // Clearing comes first because this can run after Initialize or an earlier sync has
        // already filled the lists.
        familyTeamStartHourList.Clear();
        familyTeamEndHourList.Clear();

        #region 家族战争时间数组初始化
        for (int i = 0; i < 13; i++) { familyTeamStartHourList.Add(13); }
        for (int i = 13; i < 19; i++) { familyTeamStartHourList.Add(19); }
        for (int i = 19; i < 23; i++) { familyTeamStartHourList.Add(23); }
        familyTeamStartHourList.Add(13);

        for (int i = 0; i < 13; i++) { familyTeamEndHourList.Add(15); }
        for (int i = 13; i < 19; i++) { familyTeamEndHourList.Add(21); }
        for (int i = 19; i < 23; i++) { familyTeamEndHourList.Add(1); }
        familyTeamEndHourList.Add(15);
        #endregion

    }

    /// <summary>
    /// Built-in fight team schedule with two windows, 13–15 and 19–21. Hours 0–12 map to 13/15,
    /// hours 13–18 map to 19/21, and hours 19–23 wrap to the next day's 13/15.
    /// </summary>
    private static void SetDefaultFamilyFightTeamSchedule()
    {
        familyFightTeamStartHourList.Clear();
        familyFightTeamEndHourList.Clear();

        #region 家族战争时间数组初始化
        for (int i = 0; i < 13; i++) { familyFightTeamStartHourList.Add(13); }
        for (int i = 13; i < 19; i++) { familyFightTeamStartHourList.Add(19); }
        for (int i = 19; i < 24; i++) { familyFightTeamStartHourList.Add(13); }

        for (int i = 0; i < 13; i++) { familyFightTeamEndHourList.Add(15); }
        for (int i = 13; i < 19; i++) { familyFightTeamEndHourList.Add(21); }
        for (int i = 19; i < 24; i++) { familyFightTeamEndHourList.Add(15); }
        #endregion
    }

    /// <summary>
    /// Ascending comparison for List.Sort: a negative result puts a first.
    /// </summary>
    private static int SortIntInc(int a, int b)
    {
        return a - b;
    }
}
