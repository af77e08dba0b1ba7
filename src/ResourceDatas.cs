/*
 * The resource table, with each row keyed by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class ResourceDatas : DataTable<ResourceData>
    {
        protected override int KeyOf(ResourceData row)
        {
            return row.ID;
        }
    }
}
