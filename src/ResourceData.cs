using System.Collections.Generic;
using GOLib.ExtendType;

namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One resource: its quality (1 to 4), its kind (a ResourceType) and, for an equipment, the
    /// materials one piece is made of (d1 the material's resource id, d2 the amount).
    /// </summary>
    public class ResourceData
    {
        public int ID;
        public int Quality = 1;
        public int ResourceType;
        public List<Pair<int, int>> ConsumeResourceList = new List<Pair<int, int>>();
    }
}
