namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// One building kind: its type and picture.
    /// </summary>
    public class BuildingData
    {
        public int ID;
        public BuildingType Type;
        public string Image;
    }
}
