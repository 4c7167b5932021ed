/*
 * An identity document type, looked up by its integer Code through
 * IdentityDocumentTypeDAO.GetByCode.
 */
namespace IS.DaldeNia.Core.Data
{
    public class IdentityDocumentType
    {
        public long Id { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
    }
}
