namespace IS.DaldeNia.Core.Data.Domain.GISGMP
{
    /// <summary>
    /// A row of vwGISGMPRefund.
    /// </summary>
    public class GISGMPRefundView
    {
        public long Id { get; set; }
    }
}
