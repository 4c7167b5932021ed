/*
 * An inspector, linked to an inspectorate only by the nullable Inspectorate_Id, which InspectorDAO
 * filters on.
 */
namespace IS.DaldeNia.Core.Data
{
    public class Inspector
    {
        public long Id { get; set; }
        public string FullName { get; set; }
        public string Post { get; set; }
        public long? Inspectorate_Id { get; set; }
    }
}
