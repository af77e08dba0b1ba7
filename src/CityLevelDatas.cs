/*
 * Indexes city-level rows by Level, so a lookup by level returns that row or null.
 */
namespace SLGSanGuo.DataClass
{
    public class CityLevelDatas : DataTable<CityLevelData>
    {
        protected override int KeyOf(CityLevelData row)
        {
            return row.Level;
        }
    }
}
