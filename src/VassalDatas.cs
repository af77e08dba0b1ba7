/*
 * Vassal tribute table, with each VassalData row keyed by its tax Level.
 */
namespace SLGSanGuo.DataClass
{
    public class VassalDatas : DataTable<VassalData>
    {
        protected override int KeyOf(VassalData row)
        {
            return row.Level;
        }
    }
}
