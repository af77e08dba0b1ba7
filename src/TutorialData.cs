namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One tutorial step: the text key of what the guide says.
    /// </summary>
    public class TutorialData
    {
        public int ID;
        public string Content;
    }
}
