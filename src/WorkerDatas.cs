/*
 * Worker table, with each WorkerData row keyed by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class WorkerDatas : DataTable<WorkerData>
    {
        protected override int KeyOf(WorkerData row)
        {
            return row.ID;
        }
    }
}
