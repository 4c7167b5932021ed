namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A field whose change must be sent to GIS GMP again.
    /// </summary>
    public class GISGMPFieldNumber
    {
        public long Id { get; set; }
        public string NameCharge { get; set; }
        public string NameRefund { get; set; }
    }
}
