using System.Collections.Generic;

namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One gift pack (the VIP levels' gifts): its items, kind, id and count each.
    /// </summary>
    public class GiftData
    {
        public int ID;
        public List<int> RewardIdList = new List<int>();
        public List<int> RewardTypeList = new List<int>();
        public List<int> RewardCountList = new List<int>();
    }
}
