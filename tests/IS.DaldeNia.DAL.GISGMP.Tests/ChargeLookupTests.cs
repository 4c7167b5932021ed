/*
 * Checks the charge DAO's entity queries against the test database. It covers lookups by period
 * and inspectorate, by UIN and by operation, the selection of portal and unsent charges, and
 * binding a charge to a person. Each test seeds rows through AddCharge and then reads them back,
 * either through the shared Uow or through a fresh UnitOfWork(false). A fresh unit of work has
 * nothing tracked, so a result read through it shows the data was committed and loaded, not just
 * held in memory.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class ChargeLookupTests : TestDatabase
    {
        /// <summary>
        /// Saves each charge at once, so the caller can use its Id and later queries can see it.
        /// Person may be null for a charge with no payer.
        /// </summary>
        private GISGMPCharge AddCharge(string uin, DateTime date, Person person, bool sent = false, bool? fromPgu = null, long? operationId = null)
        {
            var charge = new GISGMPCharge { BillSupplierBillID = uin, BillBillDate = date, Person = person, IsSended = sent, IsFromPgu = fromPgu, Operation_Id = operationId };
            Uow.DbSet<GISGMPCharge>().Add(charge);
            Uow.SaveChanges();
            return charge;
        }

        [Fact]
        public void GetByPeriodAndInspectorate_WithAndWithoutUnsentFilter()
        {
            var inspectorate = new Inspectorate { Code = 1 };
            var ours = new Person { Number = 10, Inspectorate = inspectorate };
            var other = new Person { Number = 11, Inspectorate = new Inspectorate { Code = 2 } };
            var day = new DateTime(2026, 3, 10, 15, 0, 0);
            // Charge 2 falls at 23:00 on the same day, so the expected result shows that an end
            // date of day.Date covers that whole day. Charge 4 is on the next day and charge 3
            // belongs to another inspectorate, so both fall outside.
            AddCharge("1", day, ours);
            AddCharge("2", day.AddHours(8), ours, sent: true);
            AddCharge("3", day, other);
            AddCharge("4", day.AddDays(1), ours);

            using (var uow = new UnitOfWork(false))
            {
                var dao = new GISGMPChargeDAO(uow);
                var all = dao.Get(day.Date, day.Date, inspectorate.Id, false);
                Assert.Equal(new[] { "1", "2" }, all.Select(x => x.BillSupplierBillID).OrderBy(x => x));
                // The fresh unit of work tracks nothing, so a non-null Inspectorate here means Get
                // loads it together with the person.
                Assert.NotNull(all[0].Person.Inspectorate);
                // With the last argument true, the sent charge 2 is dropped and only the unsent
                // charge 1 remains.
                Assert.Equal(new[] { "1" }, dao.Get(day.Date, day.Date, inspectorate.Id, true).Select(x => x.BillSupplierBillID));
            }
        }

        [Fact]
        public void LookupsByUinAndOperation()
        {
            var c1 = AddCharge("111", DateTime.Now, null, operationId: 5);
            AddCharge("222", DateTime.Now, null);
            var dao = new GISGMPChargeDAO(Uow);

            Assert.Equal(c1.Id, dao.GetByUIN("111").Id);
            Assert.Null(dao.GetByUIN("999"));
            Assert.Equal(c1.Id, dao.GetChargeId(5));
            // Operation id 0 finds nothing, even though charge 222 was saved with no operation at
            // all.
            Assert.Null(dao.GetChargeId(0));
            Assert.Null(dao.GetChargeId(6));
            Assert.Equal(c1.Id, dao.GetChargeIdByBillSupplierBillID("111"));
            Assert.Null(dao.GetChargeIdByBillSupplierBillID("999"));
        }

        [Fact]
        public void GetFromPguNotSended_PortalChargesForAMonth_OthersWithUinForCountDays()
        {
            var now = DateTime.Now;
            AddCharge(null, now.AddDays(-20), null, fromPgu: true);
            AddCharge(null, now.AddMonths(-2), null, fromPgu: true);
            AddCharge("uin-recent", now.AddDays(-2), null);
            AddCharge("uin-old", now.AddDays(-10), null);
            AddCharge(null, now.AddDays(-1), null);
            AddCharge("uin-sent", now.AddDays(-1), null, sent: true);

            // With the default, the result holds portal charges from the last month and unsent
            // charges that have a UIN and are recent enough. The 20-day-old portal charge is in
            // and the two-month-old one is out. The 2-day-old UIN charge is in and the 10-day-old
            // one is out. The charge without a UIN and the sent charge do not qualify.
            var found = new GISGMPChargeDAO(Uow).GetFromPguNotSended();
            Assert.Equal(2, found.Count);
            Assert.Contains(found, x => x.IsFromPgu == true && x.BillBillDate > now.AddMonths(-1));
            Assert.Contains(found, x => x.BillSupplierBillID == "uin-recent");
            // A 15-day window also takes in uin-old, which raises the count to 3.
            Assert.Equal(3, new GISGMPChargeDAO(Uow).GetFromPguNotSended(15).Count);
        }

        [Fact]
        public void BindChargeToPerson_BindsAndUnbinds()
        {
            var person = new Person { Number = 1 };
            Uow.DbSet<Person>().Add(person);
            var charge = AddCharge("1", DateTime.Now, null);
            var dao = new GISGMPChargeDAO(Uow);

            // Binding writes Person_Id and passing null clears it. Each change is read back
            // through a separate unit of work, so BindChargeToPerson must save on its own.
            dao.BindChargeToPerson(new GISGMPChargeView { Id = charge.Id }, new PersonView { Id = person.Id });
            using (var uow = new UnitOfWork(false))
                Assert.Equal(person.Id, new GISGMPChargeDAO(uow).GetById(charge.Id).Person_Id);

            dao.BindChargeToPerson(new GISGMPChargeView { Id = charge.Id }, null);
            using (var uow = new UnitOfWork(false))
                Assert.Null(new GISGMPChargeDAO(uow).GetById(charge.Id).Person_Id);
        }
    }
}
