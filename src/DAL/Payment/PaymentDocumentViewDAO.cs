/*
 * A second DAO over KnownPayment; it reads the same PaymentDocumentSet table and has only the
 * inherited operations.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Payment
{
    public class PaymentDocumentViewDAO : AbstractDAO<KnownPayment>
    {
        public PaymentDocumentViewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
