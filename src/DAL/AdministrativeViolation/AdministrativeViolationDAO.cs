/*
 * Administrative violations get only the inherited AbstractDAO operations; the type is written as
 * Core.Data.AdministrativeViolation because this namespace has the same name.
 */
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.AdministrativeViolation
{
    public class AdministrativeViolationDAO : AbstractDAO<Core.Data.AdministrativeViolation>
    {
        public AdministrativeViolationDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
