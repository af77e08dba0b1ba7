/*
 * Keys each row of the hero table by its ID field.
 */
namespace SLGSanGuo.DataClass
{
    public class HeroDatas : DataTable<HeroData>
    {
        protected override int KeyOf(HeroData row)
        {
            return row.ID;
        }
    }
}
