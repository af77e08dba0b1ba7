namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// The levels of one building (bundle asset "BuildingLevelDatas&lt;building id&gt;").
    /// </summary>
    public class BuildingLevelDatas : DataTable<BuildingLevelData>
    {
        protected override int KeyOf(BuildingLevelData row)
        {
            return row.Level;
        }
    }
}
