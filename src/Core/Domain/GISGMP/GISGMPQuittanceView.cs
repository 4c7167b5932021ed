namespace IS.DaldeNia.Core.Data.Domain.GISGMP
{
    /// <summary>
    /// A row of vwGISGMPQuitance.
    /// </summary>
    public class GISGMPQuittanceView
    {
        public long Id { get; set; }
    }
}
