using System.Linq;
using IS.DaldeNia.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class SmokeTests : TestDatabase
    {
        [Fact]
        public void CatalogReads()
        {
            var dao = new GISGMPServiceCatalogDAO(Uow);
            Uow.DbSet<GISGMPServiceCatalog>().Add(new GISGMPServiceCatalog { Code = "a", Name = "Б", IsActive = true });
            Uow.DbSet<GISGMPServiceCatalog>().Add(new GISGMPServiceCatalog { Code = "b", Name = "А", IsActive = false });
            Uow.SaveChanges();
            Assert.Equal("Б", dao.GetByCode("a").Name);
            Assert.Null(dao.GetByCode("b"));
            Assert.Equal(2, dao.GetAll().Count);
            dao.DeleteAll();
        }
    }
}
