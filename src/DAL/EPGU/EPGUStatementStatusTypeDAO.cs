/*
 * Statement status types get only the inherited AbstractDAO operations.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.EPGU
{
    public class EPGUStatementStatusTypeDAO : AbstractDAO<EPGUStatementStatusType>
    {
        public EPGUStatementStatusTypeDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
