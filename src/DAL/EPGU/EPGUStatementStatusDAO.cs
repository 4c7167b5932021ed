/*
 * Stages new statuses of portal statements and reads a statement's current status.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.EPGU
{
    public class EPGUStatementStatusDAO : AbstractDAO<EPGUStatementStatus>
    {
        public EPGUStatementStatusDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public void Add(EPGUStatementStatus status)
        {
            // This only stages the row; it is written by a later SaveChanges on the same unit of
            // work.
            DbSet.Add(status);
        }

        /// <summary>
        /// The statement's latest status.
        /// </summary>
        public EPGUStatementStatus GetByPguId(string pguId)
        {
            // The newest StatusChangeDate wins, and the higher Id breaks ties between statuses
            // with the same date; returns null when the statement has no status.
            return DbSet.Where(x => x.Object_Id == pguId).OrderByDescending(x => x.StatusChangeDate).ThenByDescending(x => x.Id).FirstOrDefault();
        }
    }
}
