namespace SLGSanGuo.DataClass
{
    public class CityLevelData
    {
        public int Level;
        public int Class;
        public int DeployLimit;
    }
}
