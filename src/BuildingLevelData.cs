namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One level of a building: its effect (1 store capacity, 2 population, 3 tower, 4 wall, 5 medical,
    /// 6 post house; 0 none) and the effect's value (a ratio, or an amount for 1 and 2).
    /// </summary>
    public class BuildingLevelData
    {
        public int Level;
        public int Effect;
        public float EffectValue;
    }
}
