namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of vwGISGMPSentRefund.
    /// </summary>
    public class GISGMPSentRefundView
    {
        public long Id { get; set; }
    }
}
