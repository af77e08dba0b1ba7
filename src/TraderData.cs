namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One good of the exclusive shop: it appears at city level Level; num of the item Goods of kind
    /// Type for price diamonds.
    /// </summary>
    public class TraderData
    {
        public int ID;
        public int Level;
        public int Goods;
        public int Type;
        public int price;
        public int num;
    }
}
