/*
 * Exclusive-shop goods table, with each TraderData row keyed by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class TraderDatas : DataTable<TraderData>
    {
        protected override int KeyOf(TraderData row)
        {
            return row.ID;
        }
    }
}
