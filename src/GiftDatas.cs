/*
 * Indexes the gift pack rows of the data table by each row's ID.
 */
namespace SLGSanGuo.DataClass
{
    public class GiftDatas : DataTable<GiftData>
    {
        protected override int KeyOf(GiftData row)
        {
            return row.ID;
        }
    }
}
