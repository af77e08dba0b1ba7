/*
 * Tutorial step table, with each TutorialData row keyed by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class TutorialDatas : DataTable<TutorialData>
    {
        protected override int KeyOf(TutorialData row)
        {
            return row.ID;
        }
    }
}
