/*
 * Read and delete tests for quittances, refunds, sent-history records and field-number lists, run
 * on the shared ViewData rows. Quittance and refund DAOs are queried by period, inspectorate,
 * payer identifiers and person number, and the refund view DAO's DeleteAndCommit is checked for
 * which refunds it refuses. Each Add on the sent-charge and sent-refund DAOs records a history
 * entry, and the GetLastSuccessfulSent methods return the newest one. The field-number test ties
 * each listed field name to a real property by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class QuittanceRefundHistoryTests : ViewData
    {
        [Fact]
        public void QuittanceDao_ReadsByPeriodInspectoratePayerPersonAndPayment()
        {
            var dao = new GISGMPQuittanceDAO(Uow);
            // The view row carries the person number 100 found for the quittance; a different
            // third argument gives no rows.
            var view = dao.GetAllView(D, D, I1.Id).Single();
            Assert.Equal("U2", view.SupplierBillID);
            Assert.Equal(100, view.PersonNumber);
            Assert.Empty(dao.GetAllView(D, D, I2.Id));
            Assert.Single(dao.GetAll(D, D));
            Assert.Empty(dao.GetAll(D.AddDays(1), D.AddDays(1)));
            // A list matches when any one of its identifiers matches; "other" alone still finds
            // the quittance once person number 100 is given, and an empty list finds nothing even
            // with 100.
            Assert.Single(dao.GetAll(new List<string> { "other", FL1 }, null, null, null));
            Assert.Single(dao.GetAll(new List<string> { "other" }, 100, D, D));
            Assert.Empty(dao.GetAll(new List<string>(), 100, null, null));
            Assert.Equal("U2", dao.GetPaymentIdentifireByCharge("U2").Single().SupplierBillID);
            Assert.Equal("1", dao.GetQuittanceForAnnulment("U2").BillStatus);
            Assert.Equal("U2", dao.GetQuittanceByUniquePaymentIdentifier(PM2.PaymentTypePaymentIdentificationDataTypeSystemIdentifier).SupplierBillID);
        }

        [Fact]
        public void QuittanceViewDao_PagingAndIdentifiers()
        {
            var dao = new GISGMPQuittanceViewDAO(Uow);
            ITotalCounter count;
            // The fragment " AND BillStatus = '1'" keeps U2; the counter is a
            // GISGMPQuittanceTotalCounter whose BalanceText is a decimal, 0 here.
            Assert.Equal("U2", dao.GetWithPaging(0, 10, I1.Id, D, D, null, " AND BillStatus = '1'", out count).Single().SupplierBillID);
            Assert.Equal(1, count.Count);
            Assert.Equal(0m, ((GISGMPQuittanceTotalCounter)count).BalanceText);
            Assert.Empty(dao.GetWithPaging(0, 10, I2.Id, D, D, null, null, out count));
            // U3 carries only the payer identifier UL and no person, yet GetAll with UL in the
            // list returns it beside U2.
            Uow.DbSet<GISGMPQuittance>().Add(new GISGMPQuittance { SupplierBillID = "U3", PayerIdentifier = UL, BillStatus = "2" });
            Uow.SaveChanges();
            var all = dao.GetAll(new List<string> { FL1, UL }, 100);
            Assert.Equal(new[] { "U2", "U3" }, all.Select(x => x.SupplierBillID).OrderBy(x => x));
            Assert.Equal("U3", dao.GetById(all.Single(x => x.SupplierBillID == "U3").Id).SupplierBillID);
        }

        [Fact]
        public void RefundViews_AndDeletionRules()
        {
            var dao = new GISGMPRefundViewDAO(Uow);
            Assert.Equal("V1", dao.GetById(R1.Id).RefundId);
            Assert.Equal("V1", dao.GetAllView(D, D, I1.Id).Single().RefundId);
            Assert.Equal(2, dao.GetAllView(D, D, null).Count);
            // GetByPersonNumber is given P2.Id as it stands.
            Assert.Equal("V2", dao.GetByPersonNumber(P2.Id).Single().RefundId);
            // R2 is refused with a "В обработке" message, and no delete happens.
            Assert.Contains("В обработке", Assert.Throws<ApplicationException>(() => dao.DeleteAndCommit(R2.Id)).Message);
            // IsSended is changed on the object without saving, and DeleteAndCommit refuses
            // because only unsent refunds may be deleted; once it is false again, R1 is deleted
            // and GetByUIV finds no "V1".
            R1.IsSended = true;
            Assert.Contains("только неотправленные", Assert.Throws<ApplicationException>(() => dao.DeleteAndCommit(R1.Id)).Message);
            R1.IsSended = false;
            dao.DeleteAndCommit(R1.Id);
            using (var uow = new UnitOfWork(false))
                Assert.Null(new GISGMPRefundDAO(uow).GetByUIV("V1"));
        }

        [Fact]
        public void SentHistory_NewestSuccessfulAndHistoryLists()
        {
            C1.FOName = "Финорган";
            C1.ErrorText = "Ошибка";
            // Each Add records C1's values at that moment, so the Add after BillBillFor changes
            // yields a second entry.
            new GISGMPSentChargeDAO(Uow).Add(C1);
            Uow.SaveChanges();
            C1.BillBillFor = "Изменено";
            new GISGMPSentChargeDAO(Uow).Add(C1);
            new GISGMPSentRefundDAO(Uow).Add(R1);
            Uow.SaveChanges();
            R1.Reason = "Новая";
            new GISGMPSentRefundDAO(Uow).Add(R1);
            Uow.SaveChanges();

            Assert.Equal("Изменено", new GISGMPSentChargeDAO(Uow).GetLastSuccessfulSentByUIN("U1").BillBillFor);
            // The newest entry is returned even though it carries ErrorText, so a filled ErrorText
            // does not keep an entry from counting as successful.
            Assert.Equal("Ошибка", new GISGMPSentChargeDAO(Uow).GetLastSuccessfulSentByUIN("U1").ErrorText);
            Assert.Null(new GISGMPSentChargeDAO(Uow).GetLastSuccessfulSentByUIN("U2"));
            Assert.Equal("Новая", new GISGMPSentRefundDAO(Uow).GetLastSuccessfulSentByUIV("V1").Reason);
            Assert.Equal(2, new GISGMPSentChargeViewDAO(Uow).GetHistory("U1").Count);
            // A blank UIN gives an empty history.
            Assert.Empty(new GISGMPSentChargeViewDAO(Uow).GetHistory(" "));
            Assert.Equal(2, new GISGMPSentRefundViewDAO(Uow).GetHistory(P1.Id).Count);
        }

        [Fact]
        public void FieldNumbers_ChargeAndRefundLists()
        {
            var dao = new GISGMPFieldNumberDAO(Uow);
            var charge = dao.GetAllChangeCharge().Select(x => x.NameCharge).ToList();
            var refund = dao.GetAllChangeRefund().Select(x => x.NameRefund).ToList();
            // The charge list includes BillBillFor but not IsSended, and every listed name must
            // resolve to a property of the sent type.
            Assert.Contains("BillBillFor", charge);
            Assert.DoesNotContain("IsSended", charge);
            Assert.All(charge, x => Assert.NotNull(typeof(GISGMPSentCharge).GetProperty(x)));
            Assert.Contains("Reason", refund);
            Assert.All(refund, x => Assert.NotNull(typeof(GISGMPSentRefund).GetProperty(x)));
        }
    }
}
