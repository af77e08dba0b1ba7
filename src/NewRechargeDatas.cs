namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// The recharge packages; isDataUpdated tells that the store's products must be asked for again.
    /// </summary>
    public class NewRechargeDatas : DataTable<NewRechargeData>
    {
        public bool isDataUpdated;

        protected override int KeyOf(NewRechargeData row)
        {
            return row.ID;
        }
    }
}
