namespace SLGSanGuo.DataClass
{
    public class VipData
    {
        public int Level;
        public int ApPlus;
        public int PeoplePlus;
        public int GiftID;
    }
}
