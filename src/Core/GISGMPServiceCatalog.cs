/*
 * A catalog entry with a code, a name and a nullable active flag, mapped to
 * GISGMPServiceCatalogSet.
 */
namespace IS.DaldeNia.Core.Data
{
    public class GISGMPServiceCatalog
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool? IsActive { get; set; }
    }
}
