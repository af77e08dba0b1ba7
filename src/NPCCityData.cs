namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// An area of the map: its city belongs to a state.
    /// </summary>
    public class NPCCityData
    {
        public int ID;
        public int State;
    }
}
