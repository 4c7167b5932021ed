/*
 * Reads inspectors, and adds a lookup by the inspectorate's code instead of its id.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    public class InspectorDAO : AbstractDAO<Inspector>
    {
        public InspectorDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// The inspectors of the inspectorate with this code.
        /// </summary>
        public List<Inspector> GetByInspectorateCode(long code)
        {
            // This is left as an unexecuted query so that it becomes a subquery of the next one;
            // when several inspectorates share the code, all of them count.
            var inspectorates = _unitOfWork.DbSet<Inspectorate>().Where(x => x.Code == code).Select(x => x.Id);
            // In SQL a null Inspectorate_Id matches no id in the subquery, so inspectors without
            // an inspectorate are never returned.
            return DbSet.Where(x => inspectorates.Contains(x.Inspectorate_Id.Value)).ToList();
        }
    }
}
