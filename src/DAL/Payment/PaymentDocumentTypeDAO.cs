/*
 * Finds payment document types by their short name.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Payment
{
    public class PaymentDocumentTypeDAO : AbstractDAO<PaymentDocumentType>
    {
        public PaymentDocumentTypeDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public PaymentDocumentType GetOnShortName(string shortName)
        {
            // Returns null when no type has the short name; if several share it, any one is
            // returned.
            return DbSet.FirstOrDefault(x => x.ShortName == shortName);
        }
    }
}
