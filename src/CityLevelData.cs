using System.Collections.Generic;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
    public class CityLevelData
    {
        public int Level;
        public int Class;
        public int DeployLimit;
        /// <summary>
        /// The buildings (d1 the id, d2 the level) the next level needs, and the sub-cities the level allows.
        /// </summary>
        public List<Pair<int, int>> NeedBuildingList = new List<Pair<int, int>>();
        public int SubcityLimit;
    }
}
