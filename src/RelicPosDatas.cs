/*
 * A table of relic tile looks, with each row keyed by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class RelicPosDatas : DataTable<RelicPosData>
    {
        protected override int KeyOf(RelicPosData row)
        {
            return row.ID;
        }
    }
}
