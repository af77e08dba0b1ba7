/*
 * Table row for one soldier kind: its id and army type.
 */
namespace SLGSanGuo.DataClass
{
    public class SoldierData
    {
        public int Id;
        public int ArmyType;
    }
}
