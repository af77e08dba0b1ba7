/*
 * Keys each map area row of the table by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class NPCCityDatas : DataTable<NPCCityData>
    {
        protected override int KeyOf(NPCCityData row)
        {
            return row.ID;
        }
    }
}
