namespace SLGSanGuo.DataClass
{
    public class HeroData
    {
        public int ID;
    }
}
