/*
 * Row of payer identifiers for a person: one UL and three FL identifiers, each also in a variant
 * ending in 201, plus the person's name and group.
 */
namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// The payer identifiers of a person (vwGISGMPPerson).
    /// </summary>
    public class GISGMPPersonView
    {
        public long? PersonGroup_Id { get; set; }
        public string Name { get; set; }
        public string gisgmpIdentityUL { get; set; }
        public string gisgmpIdentityFL1 { get; set; }
        public string gisgmpIdentityFL2 { get; set; }
        public string gisgmpIdentityFL3 { get; set; }
        public string gisgmpIdentityUL201 { get; set; }
        public string gisgmpIdentityFL1201 { get; set; }
        public string gisgmpIdentityFL2201 { get; set; }
        public string gisgmpIdentityFL3201 { get; set; }
    }
}
