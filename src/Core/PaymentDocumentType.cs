/*
 * A payment document type, found by its ShortName through PaymentDocumentTypeDAO.GetOnShortName.
 */
namespace IS.DaldeNia.Core.Data
{
    public class PaymentDocumentType
    {
        public long Id { get; set; }
        public string ShortName { get; set; }
    }
}
