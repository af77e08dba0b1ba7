/*
 * VIP table, with each VipData row keyed by its Level.
 */
namespace SLGSanGuo.DataClass
{
    public class VipDatas : DataTable<VipData>
    {
        protected override int KeyOf(VipData row)
        {
            return row.Level;
        }
    }
}
