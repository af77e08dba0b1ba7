namespace SLGSanGuo.DataClass
{
    public class BuildingLevelData
    {
        public int Level;
        /// <summary>
        /// The building's effect at this level, a fraction (0.15 is 15%).
        /// </summary>
        public float EffectValue;
    }
}
