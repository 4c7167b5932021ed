/*
 * Paid action types get only the inherited AbstractDAO operations.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Payment
{
    public class PaidActionTypeDAO : AbstractDAO<PaidActionType>
    {
        public PaidActionTypeDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
