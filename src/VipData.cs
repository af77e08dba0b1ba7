namespace SLGSanGuo.DataClass
{
    public class VipData
    {
        public int Level;
        public int ApPlus;
        public int PeoplePlus;
        public int GiftID;
        /// <summary>
        /// How many times a day AP can be bought.
        /// </summary>
        public int ApBuyPlus;
        /// <summary>
        /// Extra tribute per minute and extra tribute store of each vassal.
        /// </summary>
        public int SubTaxSpeedPlus;
        public int SubTaxStorePlus;
    }
}
