namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// The payer identifiers of a person (vwGISGMPPerson).
    /// </summary>
    public class GISGMPPersonView
    {
        public long? PersonGroup_Id { get; set; }
        public string Name { get; set; }
    }
}
