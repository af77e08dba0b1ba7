/*
 * Soldier table, with each SoldierData row keyed by its Id.
 */
namespace SLGSanGuo.DataClass
{
    public class SoldierDatas : DataTable<SoldierData>
    {
        protected override int KeyOf(SoldierData row)
        {
            return row.Id;
        }
    }
}
