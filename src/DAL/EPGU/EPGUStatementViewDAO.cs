/*
 * Reads one row of the vwEPGUStatement view by portal id.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.EPGU
{
    public class EPGUStatementViewDAO : AbstractDAO<EPGUStatementView>
    {
        public EPGUStatementViewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public EPGUStatementView GetByPguId(string pguId)
        {
            // This is raw SQL through ExecuteQuery, and EF turns {0} into a parameter, so pguId is
            // never spliced in as text; returns null when no row matches.
            return _unitOfWork.ExecuteQuery<EPGUStatementView>("SELECT * FROM vwEPGUStatement WHERE PguId = {0}", pguId).FirstOrDefault();
        }
    }
}
