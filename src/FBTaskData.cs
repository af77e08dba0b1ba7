/*
 * A share-task row, found by ID through FBTaskDatas, holding a kind, a condition and its value,
 * and three reward lists.
 */
using System.Collections.Generic;

namespace SLGSanGuo.DataClass
{
    public class FBTaskData
    {
        public int ID;
        public int Kind;
        public int Condition;
        public int ConditionValue;
        public List<int> RewardIdList = new List<int>();
        public List<int> RewardTypeList = new List<int>();
        public List<int> RewardCountList = new List<int>();
    }
}
