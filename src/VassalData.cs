using System.Collections.Generic;

namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// A vassal's tribute at one tax level: the count per minute by resource id, and the store.
    /// </summary>
    public class VassalData
    {
        public int Level;
        public Dictionary<int, int> ResourceIdToCount = new Dictionary<int, int>();
        public int MaxResource;
    }
}
