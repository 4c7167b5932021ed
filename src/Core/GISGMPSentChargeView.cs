namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of vwGISGMPSentCharge.
    /// </summary>
    public class GISGMPSentChargeView
    {
        public long Id { get; set; }
    }
}
