/*
 * An inspectorate whose numeric Code, separate from Id, is what the code lookups in
 * InspectorateDAO and InspectorDAO search by.
 */
namespace IS.DaldeNia.Core.Data
{
    public class Inspectorate
    {
        public long Id { get; set; }
        public long Code { get; set; }
        public string Name { get; set; }
        public string INN { get; set; }
        public string KPP { get; set; }
        public string Address { get; set; }
    }
}
