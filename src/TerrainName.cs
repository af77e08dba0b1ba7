/// <summary>
/// 地图中各个地形纹理的名字
/// </summary>
public static class TerrainName
{
    /// <summary>
    /// 一级地图横的普通路
    /// </summary>
    public static string horizontal_straight_Road = "terrain_1001_1";
    /// <summary>
    /// 一级地图纵的普通路
    /// </summary>
    public static string vertical_straight_Road = "terrain_1001";
    /// <summary>
    /// 一级地图的拐角
    /// </summary>
    public static string cornerRoad = "terrain_1001_2";
    /// <summary>
    /// 一级地图的T
    /// </summary>
    public static string T_Road = "terrain_1001_3";
    /// <summary>
    /// 一级地图的十字路
    /// </summary>
    public static string crossRoad = "terrain_1001_4";
    /// <summary>
    /// 一级地图的丘陵
    /// </summary>
    public static string hill = "terrain_1002";
    /// <summary>
    /// 一级地图的纵向河流
    /// </summary>
    public static string vertical_straight_River = "terrain_1003";
    /// <summary>
    /// 一级地图的横向河流
    /// </summary>
    public static string horizontal_straight_River = "terrain_1003_1";
    /// <summary>
    /// 一级地图的河流左内拐角
    /// </summary>
    public static string left_inner_CornerRiver = "terrain_1003_2_1";
    /// <summary>
    /// 一级地图的河流右内拐角
    /// </summary>
    public static string right_inner_CornerRiver = "terrain_1003_2_2";
    /// <summary>
    /// 一级地图的河流左外拐角
    /// </summary>
    public static string left_out_CornerRiver = "terrain_1003_1_2";
    /// <summary>
    /// 一级地图的河流右外拐角
    /// </summary>
    public static string right_out_CornerRiver = "terrain_1003_1_1";
    /// <summary>
    /// 一级地图的河流T
    /// </summary>
    public static string T_River = "terrain_1003_3";
    /// <summary>
    /// 一级地图的河流十字路
    /// </summary>
    public static string crossRiver = "terrain_1003_4";
    /// <summary>
    /// 一级地图横向渡口
    /// </summary>
    public static string horizontalFerryCrossing = "terrain_1004";
    /// <summary>
    /// 一级地图纵向渡口
    /// </summary>
    public static string verticalFerryCrossing = "terrain_1004_1";
    /// <summary>
    /// 一级地图的森林
    /// </summary>
    public static string forest = "terrain_1005";
    /// <summary>
    /// 一级地图的森林
    /// </summary>
    public static string forest2 = "terrain_1005_1";
    /// <summary>
    /// 一级地图的农田
    /// </summary>
    public static string farm = "terrain_1006";
    /// <summary>
    /// 一级地图的农田2
    /// </summary>
    public static string farm2 = "terrain_1006_1";
    /// <summary>
    /// 一级地图的农田3
    /// </summary>
    public static string farm3 = "terrain_1006_2";
    /// <summary>
    /// 一级地图的城池-小
    /// </summary>
    public static string smallCity = "terrain_1011";
    /// <summary>
    /// 一级地图的城池-大
    /// </summary>
    public static string bigCity = "terrain_1012";
    /// <summary>
    /// 一级地图的城池-中
    /// </summary>
    public static string middleCity = "terrain_1013";
    /// <summary>
    /// 一级地图的复活城
    /// </summary>
    public static string reliveCity = "terrain_1014";
    /// <summary>
    /// 一级地图的粮仓
    /// </summary>
    public static string granaryCity = "terrain_1015";


    /// <summary>
    /// 二级地图横的普通路
    /// </summary>
    public static string horizontal_straight_Road2 = "terrain_2001_1";
    /// <summary>
    /// 二级地图纵的普通路
    /// </summary>
    public static string vertical_straight_Road2 = "terrain_2001";
    /// <summary>
    /// 二级地图的拐角
    /// </summary>
    public static string cornerRoad2 = "terrain_2001_2";
    /// <summary>
    /// 二级地图的T
    /// </summary>
    public static string T_Road2 = "terrain_2001_3";
    /// <summary>
    /// 二级地图的十字路
    /// </summary>
    public static string crossRoad2 = "terrain_2001_4";
}
