namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A payment with its payment document's sums.
    /// </summary>
    public class GISGMPPaymentShortView
    {
        public long Id { get; set; }
    }
}
