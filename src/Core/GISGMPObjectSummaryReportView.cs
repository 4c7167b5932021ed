namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of a summary report: per inspectorate the count and sum.
    /// </summary>
    public class GISGMPObjectSummaryReportView
    {
        public string InspectorateName { get; set; }
        public int Count { get; set; }
        public decimal? Amount { get; set; }
    }
}
