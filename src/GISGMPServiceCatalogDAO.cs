/*
 * Reads and clears the service catalog. Lookups return only rows with IsActive true, and DeleteAll
 * removes every row with a direct SQL command.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPServiceCatalogDAO : AbstractDAO<GISGMPServiceCatalog>, IGISGMPServiceCatalogDAO
    {
        public GISGMPServiceCatalogDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public GISGMPServiceCatalog GetByCode(string code)
        {
            // An inactive entry with a matching code is ignored, so the result can be null even if
            // the code exists.
            return DbSet.Where(x => (x.Code == code) && (x.IsActive == true)).FirstOrDefault();
        }

        public List<GISGMPServiceCatalog> GetAllIsActive()
        {
            // Inactive entries are excluded, and the result is ordered by Name.
            return DbSet.Where(x => x.IsActive == true).OrderBy(x => x.Name).ToList();
        }

        public void DeleteAll()
        {
            // The DELETE runs directly against the table, bypassing entity tracking, and removes
            // inactive rows as well.
            _unitOfWork.ExecuteCommand(@"DELETE FROM GISGMPServiceCatalogSet");
            _unitOfWork.SaveChangesWithoutCheck();
        }
    }
}
