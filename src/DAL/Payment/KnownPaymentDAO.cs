using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Payment
{
    public class KnownPaymentDAO : AbstractDAO<KnownPayment>
    {
        public KnownPaymentDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Whether the person with this number already has a payment document of this payment.
        /// </summary>
        public bool IsExistsEqualGISGMPPayment(string bankIdentity, string paymentId, long personNumber)
        {
            var persons = _unitOfWork.DbSet<Person>().Where(x => x.Number == personNumber).Select(x => (long?)x.Id);
            return DbSet.Any(x => x.GISGMPBankIdentity == bankIdentity && x.GISGMPPaymentId == paymentId && persons.Contains(x.Person_Id));
        }
    }
}
