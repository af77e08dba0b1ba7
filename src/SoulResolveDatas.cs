/*
 * Soul-resolve table, with one row keyed by each hero Quality.
 */
namespace SLGSanGuo.DataClass
{
    public class SoulResolveDatas : DataTable<SoulResolveData>
    {
        protected override int KeyOf(SoulResolveData row)
        {
            return row.Quality;
        }
    }
}
