/*
 * Finds inspectorates by their numeric Code.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    public class InspectorateDAO : AbstractDAO<Inspectorate>
    {
        public InspectorateDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Returns null when no inspectorate has the code; with no ordering, FirstOrDefault returns
        /// any one of several that share it.
        /// </summary>
        public Inspectorate GetByCode(long? code)
        {
            return DbSet.FirstOrDefault(x => x.Code == code);
        }
    }
}
