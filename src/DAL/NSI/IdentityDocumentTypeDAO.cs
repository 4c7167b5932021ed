/*
 * Finds identity document types by their integer code.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.NSI
{
    public class IdentityDocumentTypeDAO : AbstractDAO<IdentityDocumentType>
    {
        public IdentityDocumentTypeDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public IdentityDocumentType GetByCode(int code)
        {
            // Returns null when no type has the code; otherwise it returns the first match found.
            return DbSet.FirstOrDefault(x => x.Code == code);
        }
    }
}
