/*
 * Looks up an inspectorate's OKATO codes: its active default code, all of its codes, or one code
 * by value.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    public class OkatoDAO : AbstractDAO<OKATO>
    {
        public OkatoDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// The active default code of the inspectorate (of the given code, when one is given).
        /// </summary>
        public OKATO FindDefaultForSite(string code, long inspectorateId)
        {
            // A null code drops the code test. For example, FindDefaultForSite(null, 5) returns
            // the first row with Inspectorate_Id 5 that is both active and default, or null when
            // there is none.
            return DbSet.FirstOrDefault(x => x.Inspectorate_Id == inspectorateId && x.IsActive && x.IsDefault && (code == null || x.Code == code));
        }

        public List<OKATO> GetByInspectorateId(long inspectorateId)
        {
            return DbSet.Where(x => x.Inspectorate_Id == inspectorateId).ToList();
        }

        public OKATO GetOKATOOnCode(string code, long? inspectorateId)
        {
            // Unlike FindDefaultForSite, this ignores IsActive and IsDefault, so an inactive or
            // non-default code is still found.
            return DbSet.FirstOrDefault(x => x.Code == code && x.Inspectorate_Id == inspectorateId);
        }
    }
}
