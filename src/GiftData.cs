namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One gift pack (the VIP levels' gifts).
    /// </summary>
    public class GiftData
    {
        public int ID;
    }
}
