/*
 * A DataTable of building kinds, each row keyed by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class BuildingDatas : DataTable<BuildingData>
    {
        protected override int KeyOf(BuildingData row)
        {
            return row.ID;
        }
    }
}
