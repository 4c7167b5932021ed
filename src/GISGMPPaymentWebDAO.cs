/*
 * Payment DAO with no members of its own; the constructor only hands the unit of work to
 * GISGMPPaymentDAO.
 */
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Payment;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPPaymentWebDAO : GISGMPPaymentDAO
    {
        public GISGMPPaymentWebDAO(UnitOfWorkBase context)
            : base(context)
        { }
    }
}
