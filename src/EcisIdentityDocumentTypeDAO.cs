/*
 * Gives data access for EcisIdentityDocumentType records, with each query built from the view
 * below loading the linked IdentityDocumentType together with each record.
 */
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class EcisIdentityDocumentTypeDAO : AbstractDAO<EcisIdentityDocumentType>
    {
        public EcisIdentityDocumentTypeDAO(UnitOfWorkBase context) : base(context) { }

        protected override IQueryable<EcisIdentityDocumentType> DbSetView
        {
            get
            {
                // Include eager-loads the IdentityDocumentType navigation property in the same
                // Entity Framework query.
                return base.DbSet.Include(x => x.IdentityDocumentType);
            }
        }
    }
}
