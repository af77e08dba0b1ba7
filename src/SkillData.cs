namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One hero skill: the building it works in (0 none) and up to two effects, each a code and a value.
    /// </summary>
    public class SkillData
    {
        public int ID;
        public int BuildingID;
        public int Effect1;
        public float EffectValue1;
        public int Effect2;
        public float EffectValue2;
    }
}
