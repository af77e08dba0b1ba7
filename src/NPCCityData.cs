namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// An area of the map: its city belongs to a state.
    /// </summary>
    public class NPCCityData
    {
        public int ID;
        public int State;
        /// <summary>
        /// The hero governing a state's capital; 0 for other cities.
        /// </summary>
        public int Satrap;
    }
}
