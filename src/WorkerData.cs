namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One worker kind: its picture and the food one worker eats.
    /// </summary>
    public class WorkerData
    {
        public int ID;
        public string Image;
        public int ConsumeFood;
    }
}
