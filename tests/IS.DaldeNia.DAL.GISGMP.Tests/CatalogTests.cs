/*
 * Checks two reference-data DAOs: the service catalog's lookup by code, its active list, its full
 * list and its bulk delete, and that an identity-document mapping comes back with its linked
 * document type. Reads that must prove something reached the database use a new UnitOfWork, so
 * entities tracked by the test's Uow cannot answer them.
 */
using System.Linq;
using IS.DaldeNia.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class CatalogTests : TestDatabase
    {
        [Fact]
        public void ServiceCatalogReadsActiveByCodeAndName_AndDeletesAll()
        {
            var dao = new GISGMPServiceCatalogDAO(Uow);
            Uow.DbSet<GISGMPServiceCatalog>().Add(new GISGMPServiceCatalog { Code = "a", Name = "Вторая", IsActive = true });
            Uow.DbSet<GISGMPServiceCatalog>().Add(new GISGMPServiceCatalog { Code = "b", Name = "Первая", IsActive = true });
            Uow.DbSet<GISGMPServiceCatalog>().Add(new GISGMPServiceCatalog { Code = "c", Name = "Архив", IsActive = false });
            Uow.SaveChanges();

            Assert.Equal("Вторая", dao.GetByCode("a").Name);
            // Row c exists but is inactive, so null here shows that GetByCode skips inactive rows.
            Assert.Null(dao.GetByCode("c"));
            Assert.Equal(new[] { "Вторая", "Первая" }, dao.GetAllIsActive().Select(x => x.Name));
            // The interface's GetAll counts all three rows, the inactive one included.
            Assert.Equal(3, ((IGISGMPServiceCatalogDAO)dao).GetAll().Count);

            dao.DeleteAll();
            using (var uow = new Common.UnitOfWork(false))
                Assert.Empty(new GISGMPServiceCatalogDAO(uow).GetAll());
        }

        [Fact]
        public void EcisIdentityDocumentTypeComesWithItsDocumentType()
        {
            // The document type is added through the navigation property, so one SaveChanges
            // stores both rows.
            var row = Uow.DbSet<EcisIdentityDocumentType>().Add(new EcisIdentityDocumentType { IdentityDocumentType = new IdentityDocumentType { Code = 3, Name = "Паспорт" } });
            Uow.SaveChanges();

            using (var uow = new Common.UnitOfWork(false))
                Assert.Equal("Паспорт", new EcisIdentityDocumentTypeDAO(uow).GetAll().Single().IdentityDocumentType.Name);
            using (var uow = new Common.UnitOfWork(false))
                Assert.Equal("Паспорт", new EcisIdentityDocumentTypeDAO(uow).GetById(row.Id).IdentityDocumentType.Name);
        }
    }
}
