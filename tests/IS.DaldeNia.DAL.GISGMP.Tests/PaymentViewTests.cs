/*
 * Read-side tests for the payment DAOs against the shared ViewData rows. They cover
 * GISGMPPaymentDAO's lookups and rebinding and GISGMPPaymentViewDAO's paging, totals, selection
 * lists and summary report. Most assertions compare sets of ids, so the helpers sort ids from both
 * view rows and entities, and P builds the expected array the same way. The view DAO's filter
 * arguments are SQL fragments that start with " AND". The id lists passed beside them mark rows
 * IsChecked, and such a fragment can then filter on that flag. The rebinding tests change rows
 * with raw UPDATE statements and read them back through the DAO.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class PaymentViewTests : ViewData
    {
        /// <summary>
        /// Sorting makes the comparison ignore the order in which a query returns rows; one
        /// overload takes view rows, the other entity rows.
        /// </summary>
        private static long[] Ids(IEnumerable<GISGMPPaymentView> rows) => rows.Select(x => x.Id).OrderBy(x => x).ToArray();
        private static long[] Ids(IEnumerable<GISGMPPayment> rows) => rows.Select(x => x.Id).OrderBy(x => x).ToArray();
        /// <summary>
        /// Builds the expected side from payment objects, sorted like the Ids results, so xUnit can
        /// compare the arrays element by element.
        /// </summary>
        private long[] P(params GISGMPPayment[] payments) => payments.Select(x => x.Id).OrderBy(x => x).ToArray();

        [Fact]
        public void PaymentDao_ReadsByPeriodOktmoPayerPersonAndQuittanceState()
        {
            var dao = new GISGMPPaymentDAO(Uow);
            // Without an OKATO list both PM1 and PM2 come back; a list holding "O2" keeps only
            // PM2, so the list narrows by OKATO code.
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllView(D, D, null, null)));
            Assert.Equal(P(PM2), Ids(dao.GetAllView(D, D, null, new List<OKATO> { new OKATO { Code = "O2" } })));
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAll(new List<string> { FL1 })));
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllByPersonId(P1.Id)));
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllByPersonNumber(100)));
            Assert.Equal(P(PM3), Ids(dao.GetByUIP(PM3.PaymentTypePaymentIdentificationDataTypeSystemIdentifier)));
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllViewByPayerIdentifier(FL1)));
            // The extra true argument drops PM2 here, and it does the same in the
            // GetAllByPersonNumberView and GetAllPaymentView calls below.
            Assert.Equal(P(PM1), Ids(dao.GetAllViewByPayerIdentifier(FL1, true)));
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllByPersonNumberView(100)));
            Assert.Equal(P(PM1), Ids(dao.GetAllByPersonNumberView(100, true)));
            Assert.Equal(P(PM1, PM2, PM3), Ids(dao.GetAllPaymentView()));
            Assert.Equal(P(PM1, PM3), Ids(dao.GetAllPaymentView(true)));
            // Get finds a single payment by its system identifier when the first two arguments are
            // null.
            Assert.Equal(PM3.Id, dao.Get(null, null, PM3.PaymentTypePaymentIdentificationDataTypeSystemIdentifier).Id);
            Assert.Equal(P(PM1), Ids(dao.GetPaymentsBySupplierBillId("U1")));
            // A stored identifier gives true and the unknown "none" gives false.
            Assert.True(dao.IsExistingPaymentWithSameUniquePaymentIdentifire(PM1.PaymentTypePaymentIdentificationDataTypeSystemIdentifier));
            Assert.False(dao.IsExistingPaymentWithSameUniquePaymentIdentifire("none"));
        }

        [Fact]
        public void PaymentDao_ViewsWithPaymentDocuments()
        {
            var dao = new GISGMPPaymentDAO(Uow);
            // With the end one day later than the start used above, PM3 is returned too, and each
            // row tells whether a payment document exists for it.
            var rows = dao.GetAllViewOnPersonOrNullReference(D, D.AddDays(1), null, 100);
            Assert.Equal(P(PM1, PM2, PM3), Ids(rows));
            Assert.True(rows.Single(x => x.Id == PM2.Id).IsExistPaymentDocument);
            Assert.False(rows.Single(x => x.Id == PM1.Id).IsExistPaymentDocument);
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllViewByPersonId(P1.Id)));
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllViewByPersonNumber(100)));
            Assert.Equal(PM3.PaymentTypePayerIdentifier, dao.GetViewById(PM3.Id).PaymentTypePayerIdentifier);
            // GetAllViewOnPerson returns short rows that carry the document's MoneySum, which is
            // 500 for PM2.
            var shortRows = dao.GetAllViewOnPerson(D, D, null, 100);
            Assert.Equal(500m, shortRows.Single(x => x.Id == PM2.Id).MoneySum);
            Assert.True(shortRows.Single(x => x.Id == PM2.Id).IsExistPaymentDocument);
            // GetByListView takes view rows and returns the matching payments; passing only the
            // rows whose Person_Id is P1.Id gives PM1 and PM2.
            Assert.Equal(P(PM1, PM2), Ids(dao.GetByListView(rows.Where(x => x.Person_Id == P1.Id).ToList())));
        }

        [Fact]
        public void PersonByPayerIdentifier_EachColumnPrefixAndNull()
        {
            var dao = new GISGMPPaymentDAO(Uow);
            // FL1 and UL resolve to different people, which matches the "EachColumn" case of the
            // test name.
            Assert.Equal(P1.Id, dao.GetPersonIdByPaymentTypePayerIdentifier(FL1));
            Assert.Equal(P2.Id, dao.GetPersonIdByPaymentTypePayerIdentifier(UL));
            // The short value "122" finds the same person as UL, the "Prefix" case, while "999"
            // and null both give null.
            Assert.Equal(P2.Id, dao.GetPersonIdByPaymentTypePayerIdentifier("122"));
            Assert.Null(dao.GetPersonIdByPaymentTypePayerIdentifier("999"));
            Assert.Null(dao.GetPersonIdByPaymentTypePayerIdentifier(null));
            // GetPersonIdentifier works in the other direction and returns the identifier fields
            // of a person; gisgmpIdentityFL1 holds FL1.
            Assert.Equal(FL1, dao.GetPersonIdentifier(P1.Id).gisgmpIdentityFL1);
        }

        [Fact]
        public void Rebinding()
        {
            var dao = new GISGMPPaymentDAO(Uow);
            // Rebinding every payment moves PM3 to P2.
            dao.RebindPayments(dao.GetAllPaymentView());
            Assert.Equal(P2.Id, dao.GetViewById(PM3.Id).Person_Id);

            // The raw SQL edits the stored row directly, and every later GetViewById reads it
            // back, so each rebind works on the edited values.
            Uow.ExecuteCommand("UPDATE GISGMPPaymentSet SET PaymentTypePayerIdentifier = 'nobody' WHERE Id = {0}", PM1.Id);
            // An unknown payer identifier on its own gives false and leaves PM1 bound to P1.
            Assert.False(dao.RebindPayment(dao.GetViewById(PM1.Id)));
            Assert.Equal(P1.Id, dao.GetViewById(PM1.Id).Person_Id);
            // Once the supplier bill id is also cleared, the rebind returns true and clears
            // Person_Id; so in the previous step the bill id still held PM1's binding.
            Uow.ExecuteCommand("UPDATE GISGMPPaymentSet SET PaymentTypeSupplierBillID = NULL WHERE Id = {0}", PM1.Id);
            Assert.True(dao.RebindPayment(dao.GetViewById(PM1.Id)));
            Assert.Null(dao.GetViewById(PM1.Id).Person_Id);
            // PM3 was already rebound at the start, so nothing changes and false is returned.
            Assert.False(dao.RebindPayment(dao.GetViewById(PM3.Id)));

            // RebindPaymentBySetPersonId assigns the given person directly, and SetPersonId with
            // "PGU1" moves PM2 to P2.
            dao.RebindPaymentBySetPersonId(dao.GetViewById(PM1.Id), P2.Id);
            Assert.Equal(P2.Id, dao.GetViewById(PM1.Id).Person_Id);
            dao.SetPersonId(P2.Id, "PGU1");
            Assert.Equal(P2.Id, dao.GetViewById(PM2.Id).Person_Id);
        }

        [Fact]
        public void PaymentViewDao_PagingTotalsAndSelections()
        {
            var dao = new GISGMPPaymentViewDAO(Uow);
            ITotalCounter counter;
            int count;
            Assert.Equal(PM1.Id, dao.GetById(PM1.Id).Id);
            // With a page size of 1 under the PaymentTypeAmount order, page index 1 holds PM2, yet
            // the counter still counts both of the person's rows, not just the page.
            Assert.Equal(P(PM2), Ids(dao.GetWithPagingForCurrentPerson(1, 1, "PaymentTypeAmount", "", 100, null, null, out counter)));
            Assert.Equal(2, counter.Count);
            // The counter is a GISGMPPaymentTotalCounter whose PaymentTypeAmountText holds a
            // decimal sum, 800.
            Assert.Equal(800m, ((GISGMPPaymentTotalCounter)counter).PaymentTypeAmountText);

            Assert.Equal(P(PM1, PM2), Ids(dao.GetWithPagingAllGISGMPPaymentForSendQuittance(0, 10, null, "", "", null, D, D, out count)));
            // The amount fragment and the " AND IsChecked = 1" fragment together keep only the
            // selected PM2, and count reports 1.
            Assert.Equal(P(PM2), Ids(dao.GetWithPagingAllGISGMPPaymentForSendQuittance(0, 10, null, " AND PaymentTypeAmount > 40000", " AND IsChecked = 1", new List<long> { PM2.Id }, D, D, out count)));
            Assert.Equal(1, count);

            // Paging with OKATO "O1" over the wider range returns PM1 and PM3, and the counter
            // agrees with two rows.
            Assert.Equal(P(PM1, PM3), Ids(dao.GetWithPaging(D, D.AddDays(1), new List<OKATO> { new OKATO { Code = "O1" } }, 0, 10, null, "", null, "", out counter)));
            Assert.Equal(2, counter.Count);
            // PM2 is passed as selected, so its row comes back with IsChecked set; the amount
            // filter keeps PM1 and PM2.
            var withSelection = dao.GetWithPaging(D, D.AddDays(1), null, 0, 10, null, " AND PaymentTypeAmount > 10000", new List<long> { PM2.Id }, "", out counter);
            Assert.Equal(P(PM1, PM2), Ids(withSelection));
            Assert.True(withSelection.Single(x => x.Id == PM2.Id).IsChecked);
            Assert.True(withSelection.Single(x => x.Id == PM2.Id).IsExistPaymentDocument);

            // GetIdSelectItem returns bare ids in no asserted order, hence the sort; the first
            // call narrows by the inspectorate argument, the second by OKATO and the checked
            // selection.
            Assert.Equal(P(PM1, PM2), dao.GetIdSelectItem(D, D.AddDays(1), I1.Id, null, null, "", "").OrderBy(x => x));
            Assert.Equal(P(PM3), dao.GetIdSelectItem(D, D.AddDays(1), null, new List<OKATO> { new OKATO { Code = "O1" } }, new List<long> { PM3.Id }, "", " AND IsChecked = 1"));
        }

        [Fact]
        public void PaymentViewDao_PersonPages()
        {
            var dao = new GISGMPPaymentViewDAO(Uow);
            ITotalCounter counter;
            int count;
            // The per-person selection for number 100 gives PM1 and PM2, and the checked fragment
            // narrows it to the one selected id.
            Assert.Equal(P(PM1, PM2), dao.GetIdSelectItemForGISGMPPaymentOnPerson(D, D, 100, null, "", "").OrderBy(x => x));
            Assert.Equal(P(PM2), dao.GetIdSelectItemForGISGMPPaymentOnPerson(D, D, 100, new List<long> { PM2.Id }, "", " AND IsChecked = 1"));
            var shortRows = dao.GetWithPagingForGISGMPPaymentOnPersonData(0, 10, null, "", "", D, D, 100, new List<long> { PM1.Id }, out counter);
            Assert.Equal(2, counter.Count);
            Assert.True(shortRows.Single(x => x.Id == PM1.Id).IsChecked);
            Assert.Equal(500m, shortRows.Single(x => x.Id == PM2.Id).MoneySum);
            // Without a person number, a selection or an identifier list all three payments match;
            // with 100 and the list {UL} only PM3 remains.
            Assert.Equal(P(PM1, PM2, PM3), Ids(dao.GetWithPagingForForGISGMPPaymentSelectData(0, 10, null, "", "", D, D.AddDays(1), null, null, null, out count)));
            Assert.Equal(P(PM3), Ids(dao.GetWithPagingForForGISGMPPaymentSelectData(0, 10, null, "", "", D, D.AddDays(1), 100, null, new List<string> { UL }, out count)));
            Assert.Equal(P(PM1), dao.GetIdSelectItemForGISGMPPaymentSelectData(D, D, 100, new List<long> { PM1.Id }, "", " AND IsChecked = 1"));
            Assert.Equal(PM2.Id, dao.GetBySystemIdentifier(PM2.PaymentTypePaymentIdentificationDataTypeSystemIdentifier).Id);
            Assert.Equal(P(PM1, PM2), Ids(dao.GetAllPaymentViewByPersonNumber(100)));
        }

        [Fact]
        public void PaymentSummaryReport_PerInspectorate_OpenDatesTooUpToNow()
        {
            var dao = new GISGMPPaymentViewDAO(Uow);
            // One report row for the inspectorate counts two payments that total 800 in this
            // range.
            var row = dao.GISGMPPaymentSummaryReport(D, D).Single();
            Assert.Equal("Первая", row.InspectorateName);
            Assert.Equal(2, row.Count);
            Assert.Equal(800m, row.Amount);
            // Null bounds cover a period that ends now and does not reach back a year: dates a
            // year old drop out, and dates set to now come back.
            Uow.ExecuteCommand("UPDATE GISGMPPaymentSet SET PaymentTypePaymentDate = {0}", System.DateTime.Now.AddYears(-1));
            Assert.Empty(dao.GISGMPPaymentSummaryReport(null, null));
            Uow.ExecuteCommand("UPDATE GISGMPPaymentSet SET PaymentTypePaymentDate = {0}", System.DateTime.Now);
            Assert.Equal(2, dao.GISGMPPaymentSummaryReport(null, null).Single().Count);
        }
    }
}
