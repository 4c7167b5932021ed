/*
 * Pairs an Id with one IdentityDocumentType value.
 */
namespace IS.DaldeNia.Core.Data
{
    public class EcisIdentityDocumentType
    {
        public long Id { get; set; }
        public IdentityDocumentType IdentityDocumentType { get; set; }
    }
}
