/*
 * Checks the charge view DAOs and their web paging variants against the rows that ViewData
 * provides. The assertions fix those rows: U1 and U2 belong to inspectorate I1 and to person
 * number 100, and U3 belongs to I2. U2 is sent and fully paid, U3 is in processing, and U1 carries
 * operation 5. The tests cover filtering, lookups, duplicate detection, the summary report,
 * guarded deletion, paged lists with totals, and moving a charge to another person.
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
    public class ChargeViewTests : ViewData
    {
        /// <summary>
        /// Sorts the UINs so the assertions do not depend on the order in which the DAO returns
        /// rows.
        /// </summary>
        private static string[] Uins(IEnumerable<GISGMPChargeView> rows) => rows.Select(x => x.BillSupplierBillID).OrderBy(x => x).ToArray();

        [Fact]
        public void GetAll_FiltersByPeriodInspectorateSentPaidAndUin()
        {
            var dao = new GISGMPChargeViewDAO(Uow);
            // For I1 over the single day D, only U1 and U2 come back. Widening the period to the
            // next day with no inspectorate adds U3.
            Assert.Equal(new[] { "U1", "U2" }, Uins(dao.GetAll(D, D, I1.Id, false, false)));
            Assert.Equal(new[] { "U1", "U2", "U3" }, Uins(dao.GetAll(D, D.AddDays(1), null, false, false)));
            // Setting either the fourth or the fifth flag drops only U2, the charge that is both
            // sent and paid.
            Assert.Equal(new[] { "U1", "U3" }, Uins(dao.GetAll(D, D.AddDays(1), null, true, false)));
            Assert.Equal(new[] { "U1", "U3" }, Uins(dao.GetAll(D, D.AddDays(1), null, false, true)));
            // The filter "3" finds U3, so the UIN filter matches on part of the UIN.
            Assert.Equal(new[] { "U3" }, Uins(dao.GetAll(D, D.AddDays(1), null, false, false, "3")));
            var paid = dao.GetAll(D, D, I1.Id, false, false).Single(x => x.BillSupplierBillID == "U2");
            // U2 is the paid charge: its status text reads quittanced, and the whole 500 is used.
            Assert.Equal("Сквитировано", paid.QuittanceStatusText);
            Assert.Equal(500m, paid.BillTotalAmountMoney);
            Assert.Equal(500m, paid.UsedAmountMoney);
        }

        [Fact]
        public void LookupsByOperationPersonIdAndPortal()
        {
            var dao = new GISGMPChargeViewDAO(Uow);
            Assert.Equal(new[] { "U1" }, Uins(dao.GetAllByOperationId(5, true, false)));
            Assert.Empty(dao.GetAllByOperationId(5, false, true));
            Assert.Equal(new[] { "U1", "U2" }, Uins(dao.GetByPersonNumber(100)));
            // P1 has only U2 within D..D, although GetAllByPersonId counts two charges for P1.
            // Either flag set removes U2, just as in GetAll.
            Assert.Equal(new[] { "U2" }, Uins(dao.GetByPersonId(D, D, P1.Id, false, false)));
            Assert.Empty(dao.GetByPersonId(D, D, P1.Id, true, false));
            Assert.Empty(dao.GetByPersonId(D, D, P1.Id, false, true));
            Assert.Equal(2, dao.GetAllByPersonId(P1.Id).Count);
            Assert.Equal("U3", dao.GetById(C3.Id).BillSupplierBillID);
            Assert.Equal(I2.Id, dao.GetInspectorateIdById(C3.Id));
            Assert.Equal(new[] { "U1", "U2" }, Uins(dao.GetByPguId("PGU1")));
            // The second argument excludes that UIN from the portal lookup, which leaves U2.
            Assert.Equal(new[] { "U2" }, Uins(dao.GetByPguId("PGU1", "U1")));
            Assert.Equal("U1", dao.GetChargesByServiceCode("PGU1", "S1").BillSupplierBillID);
            // U1 has an operation, so only U2 and U3 count as charges without one.
            Assert.Equal(new[] { "U2", "U3" }, Uins(dao.GetChargesWithoutOperation()));
        }

        [Fact]
        public void IsExistingChargeWithSameData_ByServiceCodeOrPurpose()
        {
            var dao = new GISGMPChargeViewDAO(Uow);
            // With the flag true, the match uses the service code; with it false, the match uses
            // the purpose text. A date one month later still counts as the same charge, but four
            // months later does not. Excluding C1's own id removes the only match, and a null
            // person matches nothing.
            Assert.True(dao.IsExistingChargeWithSameData("K1", "O1", 100000, "S1", D.AddMonths(1), P1.Id, 0, true));
            Assert.True(dao.IsExistingChargeWithSameData("K1", "O1", 100000, "Пошлина", D, P1.Id, 0, false));
            Assert.False(dao.IsExistingChargeWithSameData("K1", "O1", 100000, "S1", D, P1.Id, C1.Id, true));
            Assert.False(dao.IsExistingChargeWithSameData("K1", "O1", 100000, "S1", D.AddMonths(4), P1.Id, 0, true));
            Assert.False(dao.IsExistingChargeWithSameData("K1", "O1", 100000, "S1", D, null, 0, true));
        }

        [Fact]
        public void SummaryReport_PerInspectorate()
        {
            var rows = new GISGMPChargeViewDAO(Uow).GISGMPChargeSummaryReport(D.Date, D.Date.AddDays(2));
            // Rows are ordered by inspectorate name, so "Вторая" comes before "Первая". The latter
            // holds U1 and U2, which sum to 1500.
            Assert.Equal(new[] { "Вторая", "Первая" }, rows.Select(x => x.InspectorateName));
            Assert.Equal(2, rows[1].Count);
            Assert.Equal(1500m, rows[1].Amount);
            // Ending at D itself, rather than two days later, leaves only the first inspectorate.
            Assert.Equal("Первая", new GISGMPChargeViewDAO(Uow).GISGMPChargeSummaryReport(D.Date, D).Single().InspectorateName);
        }

        [Fact]
        public void Delete_OnlyUnsentNew_AndTheExamLosesTheUin()
        {
            var dao = new GISGMPChargeViewDAO(Uow);
            // C3 is refused because it is in processing, and C2 because only unsent charges may be
            // deleted. Deleting C1 also clears the UIN stored on the examinee's exam.
            Assert.Contains("В обработке", Assert.Throws<ApplicationException>(() => dao.DeleteAndCommit(C3.Id)).Message);
            Assert.Contains("только неотправленные", Assert.Throws<ApplicationException>(() => dao.DeleteAndCommit(C2.Id)).Message);
            dao.DeleteAndCommit(C1.Id);
            using (var uow = new UnitOfWork(false))
            {
                Assert.Null(new GISGMPChargeDAO(uow).GetByUIN("U1"));
                Assert.Null(uow.DbSet<ExamineeExam>().Single().GISGMPChargeUIN);
            }
        }

        [Fact]
        public void WebDeleteAndCommit_SameRules()
        {
            var dao = new GISGMPChargeWebDAO(Uow);
            // Assert.Throws matches the exact exception type. So the web DAO throws plain
            // Exception where the view DAO throws ApplicationException, with the same messages.
            Assert.Contains("В обработке", Assert.Throws<Exception>(() => dao.DeleteAndCommit(C3.Id)).Message);
            Assert.Contains("только неотправленные", Assert.Throws<Exception>(() => dao.DeleteAndCommit(C2.Id)).Message);
            dao.DeleteAndCommit(C1.Id);
            using (var uow = new UnitOfWork(false))
            {
                Assert.Null(new GISGMPChargeDAO(uow).GetByUIN("U1"));
                Assert.Null(uow.DbSet<ExamineeExam>().Single().GISGMPChargeUIN);
            }
        }

        [Fact]
        public void WebPaging_TotalsAndSelectedIds()
        {
            var dao = new GISGMPChargeViewWebDAO(Uow);
            ITotalCounter count;
            // A one-row page sorted by UIN holds U2. The counter still covers all three matching
            // rows: the amounts sum to 1700, which is 1500 for U1 and U2 plus U3's share, and 800
            // is used.
            var page = dao.GetWithPaging(D, D.AddDays(1), null, false, false, 1, 1, "BillSupplierBillID", "", "", null, out count);
            Assert.Equal("U2", page.Single().BillSupplierBillID);
            Assert.Equal(3, count.Count);
            Assert.Equal(1700m, ((GISGMPChargeTotalCounter)count).BillTotalAmountMoney);
            Assert.Equal(800m, ((GISGMPChargeTotalCounter)count).UsedAmountMoney);
            // The id list marks C3 as checked, and the extra condition keeps only checked rows, so
            // the count drops to 1 as well.
            var selected = dao.GetWithPaging(D, D.AddDays(1), null, true, true, 0, 10, null, "", " AND IsChecked = 1", new List<long> { C3.Id }, out count);
            Assert.Equal("U3", selected.Single().BillSupplierBillID);
            Assert.True(selected.Single().IsChecked);
            Assert.Equal(1, count.Count);
        }

        [Fact]
        public void WebPagingForSendQuittanceAndWithoutOperation()
        {
            var dao = new GISGMPChargeViewWebDAO(Uow);
            ITotalCounter count;
            // Person number 100 has two charges open for sending a quittance, and this page shows
            // U2.
            Assert.Equal(new[] { "U2" }, Uins(dao.GetWithPagingAllGISGMPChargeForSendQuittance(100, D, D, null, false, 1, 2, "BillSupplierBillID", "", out count)));
            Assert.Equal(2, count.Count);
            // A status-2 quittance for U1 tied to PM1's identifier makes U1 appear when filtering
            // by that payment with the flag set. It does not appear for PM2.
            Uow.DbSet<GISGMPQuittance>().Add(new GISGMPQuittance { SupplierBillID = "U1", BillStatus = "2", PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = PM1.PaymentTypePaymentIdentificationDataTypeSystemIdentifier });
            Uow.SaveChanges();
            Assert.Equal(new[] { "U1" }, Uins(dao.GetWithPagingAllGISGMPChargeForSendQuittance(100, D, D, PM1.PaymentTypePaymentIdentificationDataTypeSystemIdentifier, true, 10, 1, null, "", out count)));
            Assert.Empty(dao.GetWithPagingAllGISGMPChargeForSendQuittance(100, D, D, PM2.PaymentTypePaymentIdentificationDataTypeSystemIdentifier, true, 10, 1, null, "", out count));
            Assert.Empty(dao.GetWithPagingAllGISGMPChargeForSendQuittance(200, D, D, null, false, 10, 1, null, "", out count));
            // Only U2 and U3 lack an operation, so the count is 2, and this page holds U3.
            Assert.Equal(new[] { "U3" }, Uins(dao.GetChargesWithoutOperation(1, 2, "BillSupplierBillID", "", out count)));
            Assert.Equal(2, count.Count);
        }

        [Fact]
        public void ChargeWebSelections()
        {
            var dao = new GISGMPChargeWebDAO(Uow);
            // Flags (true, false) leave out U2, just as in GetAll. The second call keeps only the
            // checked id C1.
            Assert.Equal(new[] { C1.Id, C3.Id }, dao.GetIdSelectItem(D, D.AddDays(1), null, true, false, null, "", "").OrderBy(x => x));
            Assert.Equal(new[] { C1.Id }, dao.GetIdSelectItem(D, D, I1.Id, false, true, new List<long> { C1.Id }, "", " AND IsChecked = 1"));
            ITotalCounter count;
            var page = dao.GetWithPagingForCurrentPerson(0, 1, "BillSupplierBillID DESC", "", "", 100, null, null, null, out count);
            Assert.Equal("U2", page.Single().BillSupplierBillID);
            Assert.Equal(2, count.Count);
            Assert.Equal(1500m, ((GISGMPChargeTotalCounter)count).BillTotalAmountMoney);
            // The "all" mode returns both charges of person number 100. The "selectOnlyNotPayed"
            // mode with C1 listed returns nothing.
            Assert.Equal(new[] { C1.Id, C2.Id }, dao.GetIdSelectItemForCurrentPerson(null, 100, "", "", "all").OrderBy(x => x));
            Assert.Empty(dao.GetIdSelectItemForCurrentPerson(new List<long> { C1.Id }, 100, "", "", "selectOnlyNotPayed"));
            int total;
            Assert.Equal(new[] { "U2" }, Uins(dao.GetWithPagingForAdministrativeViolation(D, D, P1.Id, false, false, 0, 10, null, "", out total)));
            Assert.Empty(dao.GetWithPagingForAdministrativeViolation(D, D, P1.Id, true, true, 0, 10, null, "", out total));
            // For person number 200, U4 with a status-2 quittance still counts as not paid, while
            // U5 with status 1 is left out. C3 qualifies too.
            var notQuittanced = new GISGMPCharge { BillSupplierBillID = "U4", Person_Id = P2.Id };
            Uow.DbSet<GISGMPCharge>().Add(notQuittanced);
            Uow.DbSet<GISGMPCharge>().Add(new GISGMPCharge { BillSupplierBillID = "U5", Person_Id = P2.Id });
            Uow.DbSet<GISGMPQuittance>().Add(new GISGMPQuittance { SupplierBillID = "U4", BillStatus = "2" });
            Uow.DbSet<GISGMPQuittance>().Add(new GISGMPQuittance { SupplierBillID = "U5", BillStatus = "1" });
            Uow.SaveChanges();
            Assert.Equal(new[] { C3.Id, notQuittanced.Id }, dao.GetIdSelectItemForCurrentPerson(null, 200, "", "", "selectOnlyNotPayed").OrderBy(x => x));
        }

        [Fact]
        public void ChargeDao_TopHundredAndRebind()
        {
            var dao = new GISGMPChargeDAO(Uow);
            // Returns UIN strings rather than entities.
            Assert.Equal(new[] { "U1", "U2" }, dao.GetTopOneHundredByPerson(P1.Id).OrderBy(x => x));
            // Rebinding finds the person by UnifiedPayerIdentifier. UL belongs to P2, so C1 moves
            // there and the call returns true; an unknown identifier returns false.
            Assert.True(dao.RebindChargeToPerson(new GISGMPChargeView { Id = C1.Id, UnifiedPayerIdentifier = UL }));
            using (var uow = new UnitOfWork(false))
                Assert.Equal(P2.Id, new GISGMPChargeDAO(uow).GetById(C1.Id).Person_Id);
            Assert.False(dao.RebindChargeToPerson(new GISGMPChargeView { Id = C1.Id, UnifiedPayerIdentifier = "nobody" }));
        }
    }
}
