/*
 * Per-building level rows, keyed by Level; Building reads its current level's row.
 */
namespace SLGSanGuo.DataClass
{
    public class BuildingLevelDatas : DataTable<BuildingLevelData>
    {
        protected override int KeyOf(BuildingLevelData row)
        {
            return row.Level;
        }
    }
}
