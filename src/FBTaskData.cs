namespace SLGSanGuo.DataClass
{
    public class FBTaskData
    {
        public int ID;
    }
}
