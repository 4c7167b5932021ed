/*
 * Seeds a shared scenario through Uow in two saves. Inspectorates and persons are saved first so
 * that their generated Ids exist. Raw SQL then sets the person identity columns. Charges,
 * payments, a quittance, a known payment, refunds and an exam link are then added and saved
 * together. The Charge and Payment helpers read those Ids, so the first save must come before
 * them.
 */
using System;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    /// <summary>
    /// Two inspectorates, two payers, three charges, three payments, a quittance, a payment
    /// document and two refunds, on the day D.
    /// </summary>
    public abstract class ViewData : TestDatabase
    {
        protected static readonly DateTime D = new DateTime(2026, 3, 10, 12, 0, 0);
        protected readonly Inspectorate I1 = new Inspectorate { Code = 1, Name = "Первая" };
        protected readonly Inspectorate I2 = new Inspectorate { Code = 2, Name = "Вторая" };
        protected readonly Person P1 = new Person { Number = 100 };
        protected readonly Person P2 = new Person { Number = 200 };
        protected const string FL1 = "1010000000000111111111643", UL = "21234567890123456789";
        protected GISGMPCharge C1, C2, C3;
        protected GISGMPPayment PM1, PM2, PM3;
        protected GISGMPRefund R1, R2;

        protected ViewData()
        {
            Uow.DbSet<Inspectorate>().Add(I1);
            Uow.DbSet<Inspectorate>().Add(I2);
            P1.Inspectorate = I1;
            P2.Inspectorate = I2;
            Uow.DbSet<Person>().Add(P1);
            Uow.DbSet<Person>().Add(P2);
            Uow.SaveChanges();
            // FL1 here is the payer identifier later given to PM1, PM2 and the quittance.
            Uow.ExecuteCommand("UPDATE PersonSet SET gisgmpIdentityFL1 = {0} WHERE Id = {1}", FL1, P1.Id);
            // PM3 has no Person_Id, so the UL value stored on P2 is its only tie to a person.
            Uow.ExecuteCommand("UPDATE PersonSet SET gisgmpIdentityUL = {0}, gisgmpIdentityFL4 = {1} WHERE Id = {2}", UL, "1229999", P2.Id);
            // C1 owes 100000 and PM1 pays 30000 against U1, leaving 70000; C2 owes 50000 and PM2
            // pays exactly that against U2.
            C1 = Charge("U1", I1, P1, D, false, "1", 100000, 5);
            // Changes made after Add still reach the database because the entity stays tracked
            // until the save at the end.
            C1.PguId = "PGU1";
            C1.SrvCode = "S1";
            C2 = Charge("U2", I1, P1, D, true, "2", 50000, null);
            C2.PguId = "PGU1";
            // C3 falls a day later, belongs to the second inspectorate, and shares package "pkg"
            // with R2.
            C3 = Charge("U3", I2, P2, D.AddDays(1), false, "1", 20000, null);
            C3.PackageId = "pkg";
            PM1 = Payment("U1", 30000, "O1", D, P1, "S1", FL1);
            PM2 = Payment("U2", 50000, "O2", D, P1, "S2", FL1);
            PM3 = Payment(null, 7000, "O1", D.AddDays(1), null, "S3", UL);
            // The quittance closes U2 with Balance 0 and points at PM2 by its padded system
            // identifier, as the known payment below also does.
            Uow.DbSet<GISGMPQuittance>().Add(new GISGMPQuittance { SupplierBillID = "U2", BillStatus = "1", Balance = 0, PayerIdentifier = FL1, CreationDate = D, PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = PM2.PaymentTypePaymentIdentificationDataTypeSystemIdentifier });
            Uow.DbSet<KnownPayment>().Add(new KnownPayment { GISGMPPaymentId = PM2.PaymentTypePaymentIdentificationDataTypeSystemIdentifier, MoneySum = 500, Person_Id = P1.Id });
            R1 = new GISGMPRefund { RefundId = "V1", Inspectorate_Id = I1.Id, Person_Id = P1.Id, ChangeStatus = "1", RefundDocDate = D };
            R2 = new GISGMPRefund { RefundId = "V2", Inspectorate_Id = I2.Id, Person_Id = P2.Id, ChangeStatus = "1", RefundDocDate = D, PackageId = "pkg" };
            Uow.DbSet<GISGMPRefund>().Add(R1);
            Uow.DbSet<GISGMPRefund>().Add(R2);
            Uow.DbSet<ExamineeExam>().Add(new ExamineeExam { GISGMPChargeUIN = "U1" });
            Uow.SaveChanges();
        }

        private GISGMPCharge Charge(string uin, Inspectorate inspectorate, Person person, DateTime date, bool sent, string status, long amount, long? operation)
        {
            // Every charge gets KBK K1 and OKATO O1, and its payer identifier is "P" plus the
            // person number, for example "P100" for P1.
            var charge = new GISGMPCharge { BillSupplierBillID = uin, Inspectorate_Id = inspectorate.Id, Person_Id = person.Id, BillBillDate = date, IsSended = sent, ChangeStatus = status, BillTotalAmount = amount, Operation_Id = operation, KBK = "K1", OKATO = "O1", BillBillFor = "Пошлина", UnifiedPayerIdentifier = "P" + person.Number };
            Uow.DbSet<GISGMPCharge>().Add(charge);
            return charge;
        }

        private GISGMPPayment Payment(string uin, long amount, string okato, DateTime date, Person person, string id, string payer)
        {
            // PadLeft turns "S1" into 30 zeros followed by S1, 32 characters in all; a null person
            // leaves Person_Id null, as for PM3.
            var payment = new GISGMPPayment { PaymentTypeSupplierBillID = uin, PaymentTypeAmount = amount, OKATO = okato, PaymentTypePaymentDate = date, Person_Id = person?.Id, PaymentTypePaymentIdentificationDataTypeSystemIdentifier = id.PadLeft(32, '0'), PaymentTypePayerIdentifier = payer, KBK = "K1" };
            Uow.DbSet<GISGMPPayment>().Add(payment);
            return payment;
        }
    }
}
