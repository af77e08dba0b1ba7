/*
 * Indexes share-task rows by ID, so GetFBTaskData(id) returns that row or null.
 */
namespace SLGSanGuo.DataClass
{
    public class FBTaskDatas : DataTable<FBTaskData>
    {
        protected override int KeyOf(FBTaskData row)
        {
            return row.ID;
        }
    }
}
