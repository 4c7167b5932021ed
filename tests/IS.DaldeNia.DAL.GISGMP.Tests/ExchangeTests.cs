/*
 * Exercises the exchange of charges, payments, quittances and portal statuses through SMEVAgent.
 * Charges registered with SMEVAgent go into its static Charges map. Payments placed in
 * BankPayments are what the payment and quittance DAOs receive, and portal status messages collect
 * in PortalStatuses. The tests cover creating a charge for a portal statement, reading a charge's
 * payment status, loading payments by period and by payer, and sending quittances. For each, they
 * check both what the DAO returns and what is committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.SMEV;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class ExchangeTests : TestDatabase
    {
        /// <summary>
        /// The SMEVAgent lists are static and so shared between tests. Clearing them here gives
        /// each test only its own charges, payments and statuses. The region code is set to 54
        /// before each test.
        /// </summary>
        public ExchangeTests()
        {
            SMEVAgent.BankPayments.Clear();
            SMEVAgent.Charges.Clear();
            SMEVAgent.PortalStatuses.Clear();
            Current.RegionCode = 54;
        }

        /// <summary>
        /// Stores the charge as sent and also registers it with SMEVAgent, so that later payment
        /// loads can match it. The default payer identifier is used unless one is given.
        /// </summary>
        private GISGMPCharge SendCharge(string uin, long amount, string payer = "1010000000000123456789643", DateTime? date = null)
        {
            var charge = new GISGMPCharge { BillSupplierBillID = uin, BillTotalAmount = amount, UnifiedPayerIdentifier = payer, BillBillDate = date ?? DateTime.Now, ChangeStatus = "1", IsSended = true, KBK = "K" };
            Uow.DbSet<GISGMPCharge>().Add(charge);
            Uow.SaveChanges();
            new SMEVAgent().AddCharge(charge, null);
            return charge;
        }

        /// <summary>
        /// Pads the id to 32 characters with zeros, so "1" becomes 31 zeros followed by 1. The
        /// payment is only queued in BankPayments and is not saved to the database.
        /// </summary>
        private static GISGMPPayment Pay(string uin, long amount, string id)
        {
            var payment = new GISGMPPayment { PaymentTypeSupplierBillID = uin, PaymentTypeAmount = amount, PaymentTypePaymentIdentificationDataTypeSystemIdentifier = id.PadLeft(32, '0'), PaymentTypePaymentDate = DateTime.Now };
            SMEVAgent.BankPayments.Add(payment);
            return payment;
        }

        [Fact]
        public void AutoCreateChargeForStatement_SendsTheChargeAndRecordsStatus8()
        {
            // Inspectorate code 7 matches the statement's Inspectorate value. The default OKATO
            // and options 4, 16 and 30 are seeded for that inspectorate.
            var inspectorate = new Inspectorate { Code = 7, INN = "7700000001", KPP = "770001001" };
            Uow.DbSet<Inspectorate>().Add(inspectorate);
            var paidActionType = new PaidActionType { KBK = "K", Price = 850 };
            Uow.DbSet<PaidActionType>().Add(paidActionType);
            Uow.SaveChanges();
            Uow.DbSet<OKATO>().Add(new OKATO { Code = "45000000", IsActive = true, IsDefault = true, Inspectorate_Id = inspectorate.Id });
            foreach (var number in new[] { 4, 16, 30 })
                Uow.DbSet<Option>().Add(new Option { Inspectorate_Id = inspectorate.Id, Number = number, ValueData = "x" });
            // A UIN is taken first and stored in the statement's Charges field, and the created
            // charge must reuse it.
            var uin = new SMEVAgent().GetChargeBillId(1);
            var statement = new EPGUCarRegistrationStatement { PguId = "555", Inspectorate = 7, IsPhysical = false, JuridicalInn = "1234567890", JuridicalKpp = "123456789", NotFromPortal = false, Charges = uin };
            Uow.DbSet<EPGUCarRegistrationStatement>().Add(statement);
            Uow.SaveChanges();

            var charge = new GISGMPChargeDAO(Uow).AutoCreateChargeForStatement(statement, paidActionType.Id, "Регистрация", false);

            Assert.Equal(uin, charge.BillSupplierBillID);
            Assert.True(SMEVAgent.Charges.ContainsKey(uin));
            // Two portal statuses are sent for statement 555, 8 then 7, and the first carries the
            // UIN as its text. Only status 8 is recorded in the database, with the package id of
            // that first message.
            Assert.Equal(new[] { 8, 7 }, SMEVAgent.PortalStatuses.Where(x => x.PguId == "555").Select(x => x.StatusCode));
            Assert.Equal(uin, SMEVAgent.PortalStatuses[0].Text);
            using (var uow = new UnitOfWork(false))
            {
                var status = new EPGU.EPGUStatementStatusDAO(uow).GetByPguId("555");
                Assert.Equal(8, status.StatusCode);
                Assert.Equal(SMEVAgent.PortalStatuses[0].PackageId, status.PackageId);
            }
        }

        [Fact]
        public void LoadGISGMPChargeStatus_PaidUnpaidUnknown()
        {
            SendCharge("U1", 1000);
            SendCharge("U2", 1000);
            Pay("U1", 1000, "1");
            Pay("U2", 400, "2");
            var dao = new GISGMPPaymentDAO(Uow);
            // U1, paid in full, gives 1. U2, paid 400 of 1000, gives 2. A UIN that is unknown
            // gives -1.
            Assert.Equal(1, dao.LoadGISGMPChargeStatus("U1"));
            Assert.Equal(2, dao.LoadGISGMPChargeStatus("U2"));
            Assert.Equal(-1, dao.LoadGISGMPChargeStatus("U3"));
        }

        [Fact]
        public void LoadGISGMPPayment_StoresTheQuittances()
        {
            SendCharge("U1", 1000, date: new DateTime(2026, 2, 1));
            SendCharge("U2", 1000, date: new DateTime(2026, 4, 1));
            Pay("U1", 600, "1");
            Pay("U1", 400, "2");
            Pay("U2", 1000, "3");

            List<GISGMPCharge> charges;
            List<GISGMPQuittance> quittances;
            List<GISGMPPayment> payments;
            int created;
            // The load period covers U1's bill date but not U2's, so only U1's two payments become
            // quittances.
            new GISGMPPaymentDAO(Uow).LoadGISGMPPayment(new DateTime(2026, 1, 1), new DateTime(2026, 3, 1), 1, out charges, out quittances, out payments, out created, false, true);

            Assert.Equal(2, quittances.Count);
            using (var uow = new UnitOfWork(false))
            {
                var stored = new GISGMPQuittanceDAO(uow).GetAll();
                Assert.Equal(2, stored.Count);
                Assert.All(stored, x => Assert.Equal("U1", x.SupplierBillID));
                Assert.All(stored, x => Assert.Equal("1", x.BillStatus));
                // 600 plus 400 covers the 1000 charge, so the first stored quittance has a balance
                // of 0.
                Assert.Equal(0, stored[0].Balance);
            }
        }

        [Fact]
        public void SendQuittance_LinksAPaymentAndStoresTheChargeQuittances()
        {
            var charge = SendCharge("U1", 1000);
            var payment = Pay("other", 1000, "1");
            // The payment's own UIN is "other", so the link to U1 comes only from this call. A UIN
            // with no charge throws.
            new GISGMPQuittanceDAO(Uow).SendQuittance(new GISGMPChargeView { BillSupplierBillID = "U1" }, new List<GISGMPPayment> { payment });

            using (var uow = new UnitOfWork(false))
            {
                var stored = new GISGMPQuittanceDAO(uow).GetPaymentIdentifireByCharge("U1").Single();
                Assert.Equal("1", stored.BillStatus);
                Assert.Equal(payment.PaymentTypePaymentIdentificationDataTypeSystemIdentifier, stored.PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier);
            }
            Assert.Throws<ApplicationException>(() => new GISGMPQuittanceDAO(Uow).SendQuittance(new GISGMPChargeView { BillSupplierBillID = "U9" }, new List<GISGMPPayment> { payment }));
        }

        [Fact]
        public void SendQuittanceSmev3_RefusesQuittancedObjects_SendsOtherwise()
        {
            var charge = SendCharge("U1", 1000);
            var second = SendCharge("U2", 1000);
            var bank = Pay("other", 1000, "1");
            var dao = new GISGMPPaymentDAO(Uow);
            // The bank payment is stored through Uow and committed before it is offered for
            // quittance.
            var payment = dao.CreateGISGMPPayment(Uow, bank);
            Uow.SaveChanges();
            var quittanceDao = new GISGMPQuittanceDAO(Uow);
            var chargeView = new GISGMPChargeViewDAO(Uow).GetById(charge.Id);
            long? smevId;

            Assert.True(quittanceDao.SendQuittanceSmev3(chargeView, new List<GISGMPPayment> { payment }, out smevId));
            Assert.NotNull(smevId);

            // The view passed in was read before the quittance came: the charge is checked afresh.
            quittanceDao.LoadQuittanceByPayerIdentifier(new List<string> { charge.UnifiedPayerIdentifier }, 1);
            var refused = Assert.Throws<ApplicationException>(() => quittanceDao.SendQuittanceSmev3(chargeView, new List<GISGMPPayment> { payment }, out smevId));
            Assert.Contains("Начисление уже сквитировано", refused.Message);

            // The same payment offered for a second charge is refused, because it is already
            // quittanced.
            refused = Assert.Throws<ApplicationException>(() => quittanceDao.SendQuittanceSmev3(new GISGMPChargeViewDAO(Uow).GetById(second.Id), new List<GISGMPPayment> { payment }, out smevId));
            Assert.Contains("Платеж уже сквитирован", refused.Message);
        }

        [Fact]
        public void LoadQuittanceByPayerIdentifier_StoresAndReturns()
        {
            SendCharge("U1", 1000, payer: "A");
            SendCharge("U2", 1000, payer: "B");
            Pay("U1", 300, "1");
            Pay("U2", 300, "2");
            // Only payer A's charge is queried. Paying 300 of 1000 leaves a balance of 700, and
            // the stored quittance has status 2, as for a partly paid charge. Payer B's charge
            // stores nothing.
            var returned = new GISGMPQuittanceDAO(Uow).LoadQuittanceByPayerIdentifier(new List<string> { "A" }, 1);
            Assert.Equal("U1", returned.Single().SupplierBillID);
            Assert.Equal(700, returned.Single().Balance);
            using (var uow = new UnitOfWork(false))
                Assert.Equal("2", new GISGMPQuittanceDAO(uow).GetAll().Single().BillStatus);
        }
    }
}
