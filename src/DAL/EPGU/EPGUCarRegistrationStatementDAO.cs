/*
 * Finds a car registration statement by its portal id.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.EPGU
{
    public class EPGUCarRegistrationStatementDAO : AbstractDAO<EPGUCarRegistrationStatement>
    {
        public EPGUCarRegistrationStatementDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public EPGUCarRegistrationStatement GetByPguId(string pguId)
        {
            // Returns null when no statement has the id; if the id is duplicated, any one match is
            // returned.
            return DbSet.FirstOrDefault(x => x.PguId == pguId);
        }
    }
}
