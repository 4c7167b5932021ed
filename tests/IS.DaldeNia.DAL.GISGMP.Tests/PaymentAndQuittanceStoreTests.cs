/*
 * Checks how payments and quittances are written. A payment is matched by its system identifier
 * and updated in place. Duplicate quittances for one identifier are cut down to the newest, and a
 * quittance with no payment gets a marker text. Each result is read back through a fresh unit of
 * work after SaveChanges.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class PaymentAndQuittanceStoreTests : TestDatabase
    {
        [Fact]
        public void CreateGISGMPPayment_NewIdentifierCreates_KnownOneUpdates()
        {
            var dao = new GISGMPPaymentDAO(Uow);
            dao.CreateGISGMPPayment(Uow, new GISGMPPayment { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = "P1", PaymentTypeAmount = 100 });
            Uow.SaveChanges();
            // The identifier is again P1, so the existing row is updated rather than a new one
            // added: its Id stays the same, the amount becomes 200 and KBK is filled in.
            var updated = dao.CreateGISGMPPayment(Uow, new GISGMPPayment { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = "P1", PaymentTypeAmount = 200, KBK = "K" });
            Uow.SaveChanges();

            using (var uow = new UnitOfWork(false))
            {
                var stored = new GISGMPPaymentDAO(uow).GetByUIP("P1").Single();
                Assert.Equal(updated.Id, stored.Id);
                Assert.Equal(200, stored.PaymentTypeAmount);
                Assert.Equal("K", stored.KBK);
            }
        }

        [Fact]
        public void QuittanceGet_KeepsTheNewest_OlderDuplicatesGoOnSave()
        {
            var id = new string('a', 32);
            // Three quittances share one identifier and are created on days 1, 3 and 2, so the
            // insertion order is not the date order.
            foreach (var day in new[] { 1, 3, 2 })
                Uow.DbSet<GISGMPQuittance>().Add(new GISGMPQuittance { PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = id, CreationDate = new DateTime(2026, 1, day) });
            Uow.SaveChanges();

            // Get returns the day-3 quittance and marks the other two for removal, which the
            // following SaveChanges carries out. An unknown identifier returns null.
            var kept = new GISGMPQuittanceDAO(Uow).Get(id);
            Uow.SaveChanges();

            Assert.Equal(new DateTime(2026, 1, 3), kept.CreationDate);
            using (var uow = new UnitOfWork(false))
                Assert.Equal(kept.Id, new GISGMPQuittanceDAO(uow).GetAll().Single().Id);
            Assert.Null(new GISGMPQuittanceDAO(Uow).Get("none"));
        }

        [Fact]
        public void CreateGISGMPQuittance_MarksAQuittanceWithoutPayment()
        {
            var dao = new GISGMPQuittanceDAO(Uow);
            // The placeholder PaymentNotLoaded in both identifier fields is replaced by the
            // quittanced-without-payment text. The inspector id comes from the SMEVQuestion.
            var stored = dao.CreateGISGMPQuittance(Uow, new GISGMPQuittance
            {
                SupplierBillID = "UIN",
                BillStatus = "1",
                PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = "PaymentNotLoaded",
                PaymentIdentificationDataPaymentIdentificationDataTypeUFK = "PaymentNotLoaded"
            }, new SMEVQuestion { Type = "ГИС ГМП квитирование", Inspector_Id = 7 });
            Uow.SaveChanges();

            using (var uow = new UnitOfWork(false))
            {
                var q = new GISGMPQuittanceDAO(uow).GetById(stored.Id);
                Assert.Equal("Сквитировано без платежа", q.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier);
                Assert.Equal("Сквитировано без платежа", q.PaymentIdentificationDataPaymentIdentificationDataTypeUFK);
                Assert.Equal("UIN", q.SupplierBillID);
                Assert.Equal(7, q.Inspector_Id);
            }
        }
    }
}
