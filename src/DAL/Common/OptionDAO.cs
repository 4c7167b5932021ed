/*
 * Reads per-inspectorate options by their number.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    public class OptionDAO : AbstractDAO<Option>
    {
        public OptionDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// The inspectorate's option with this number.
        /// </summary>
        public Option Get(long inspectorateId, int number)
        {
            // Returns null when the inspectorate has no option with that number; if several match,
            // any one of them is returned.
            return DbSet.FirstOrDefault(x => x.Inspectorate_Id == inspectorateId && x.Number == number);
        }
    }
}
