using System.Collections.Generic;

namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One hero of the hero table: quality (1 the lowest) and skills, in the order they unlock.
    /// </summary>
    public class HeroData
    {
        public int ID;
        public int Quality;
        public List<int> SkillList = new List<int>();
    }
}
