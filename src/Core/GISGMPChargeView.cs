namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of vwGISGMPCharge.
    /// </summary>
    public class GISGMPChargeView
    {
        public long Id { get; set; }
        public string BillSupplierBillID { get; set; }
        public string UnifiedPayerIdentifier { get; set; }
        public string QuittanceStatusText { get; set; }
        public bool? IsChecked { get; set; }
    }
}
