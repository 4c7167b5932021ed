namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A portal statement as the view vwEPGUStatement shows it.
    /// </summary>
    public class EPGUStatementView
    {
        public string PguId { get; set; }
        public string Charges { get; set; }
        public string RequestId { get; set; }
        public string CustomClaimNumber { get; set; }
        public bool? NotFromPortal { get; set; }
        public int? TypePGU { get; set; }
        public long? Inspectorate { get; set; }
        public string ServiceCode { get; set; }
    }
}
