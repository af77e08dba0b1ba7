/*
 * Skill table, with each SkillData row keyed by its ID.
 */
namespace SLGSanGuo.DataClass
{
    public class SkillDatas : DataTable<SkillData>
    {
        protected override int KeyOf(SkillData row)
        {
            return row.ID;
        }
    }
}
