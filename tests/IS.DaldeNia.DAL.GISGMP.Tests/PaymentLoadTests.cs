/*
 * Integration tests for loading bank payments into GIS GMP payment rows and turning them into
 * KnownPayment documents for a person. The constructor seeds one inspectorate, one person, a KBK,
 * two document types, an OKATO and one charge "U1". Every test builds payments through the Payment
 * helper, which points at that charge. Payments reach the loader through the static
 * SMEVAgent.BankPayments list, so that list and SMEVAgent.Charges are cleared for each test
 * instance. Results are read back through separate UnitOfWork instances, so the checks see what
 * was written rather than what the shared Uow still holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.SMEV;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class PaymentLoadTests : TestDatabase
    {
        private readonly Inspectorate inspectorate = new Inspectorate { Code = 7 };
        private readonly Person person = new Person { Number = 42 };
        /// <summary>
        /// Charge "U1" with Money 850, bound to the seeded person and inspectorate; the
        /// CheckLoadPaymentByPeriod test passes it in directly.
        /// </summary>
        private GISGMPCharge charge;

        public PaymentLoadTests()
        {
            SMEVAgent.BankPayments.Clear();
            SMEVAgent.Charges.Clear();
            Uow.DbSet<Inspectorate>().Add(inspectorate);
            Uow.DbSet<Person>().Add(person);
            Uow.DbSet<KBK>().Add(new KBK { Code = "K1", PaymentGroup = new PaymentGroup() });
            Uow.DbSet<PaymentDocumentType>().Add(new PaymentDocumentType { ShortName = "КВ" });
            Uow.DbSet<PaymentDocumentType>().Add(new PaymentDocumentType { ShortName = "ПП" });
            // Saved before the OKATO and the charge are built, because both take inspectorate.Id
            // and person.Id, and those keys are only assigned once these rows are stored.
            Uow.SaveChanges();
            Uow.DbSet<OKATO>().Add(new OKATO { Code = "45000000", Inspectorate_Id = inspectorate.Id });
            charge = new GISGMPCharge { BillSupplierBillID = "U1", KBK = "K1", Money = 850, UnifiedPayerIdentifier = "1010000000000123456789643", Person_Id = person.Id, Inspectorate_Id = inspectorate.Id, ChangeStatus = "1", BillBillDate = DateTime.Now };
            Uow.DbSet<GISGMPCharge>().Add(charge);
            Uow.SaveChanges();
            // Makes the seeded inspectorate current, so "45000000" counts as an OKATO of the
            // current inspectorate and any other code, such as "11111111", does not.
            Current.Inspectorate_Id = inspectorate.Id;
        }

        /// <summary>
        /// The defaults describe a payment that matches the charge: bill "U1", KBK "K1", OKATO
        /// "45000000" and an amount of 85000, which is 100 times the charge's Money of 850. Each
        /// test overrides only the field it wants to break. id becomes the system identifier that
        /// GetByUIP later finds.
        /// </summary>
        private static GISGMPPayment Payment(string id, string kbk = "K1", long amount = 85000, string okato = "45000000")
        {
            return new GISGMPPayment { PaymentTypePaymentIdentificationDataTypeSystemIdentifier = id, PaymentTypeSupplierBillID = "U1", KBK = kbk, OKATO = okato, PaymentTypeAmount = amount, PaymentTypePaymentIdentificationDataTypeBankBIK = "044525000", PaymentTypePaymentDate = new DateTime(2026, 6, 1) };
        }

        [Fact]
        public void LoadGISGMPPayment_StoresPaymentsAndCreatesDocumentsOnce()
        {
            SMEVAgent.BankPayments.Add(Payment("P1"));
            List<GISGMPCharge> charges;
            List<GISGMPQuittance> quittances;
            List<GISGMPPayment> payments;
            int created;
            var dao = new GISGMPPaymentDAO(Uow);
            // The first load takes the one queued bank payment, stores it and creates one
            // document; the matched charge comes back in charges and no quittances are returned.
            dao.LoadGISGMPPayment(null, null, 1, out charges, out quittances, out payments, out created);

            Assert.Equal(1, created);
            Assert.Equal("U1", charges.Single().BillSupplierBillID);
            Assert.Empty(quittances);
            using (var uow = new UnitOfWork(false))
            {
                Assert.Single(new GISGMPPaymentDAO(uow).GetByUIP("P1"));
                var document = uow.DbSet<KnownPayment>().Single();
                // The document sum is 850m, equal to the charge's Money and to the payment's 85000
                // divided by 100.
                Assert.Equal(850m, document.MoneySum);
                Assert.Equal(person.Id, document.Person_Id);
            }

            // Loading the same queued payment again must store neither a second payment "P1" nor a
            // second document, and it reports created as 0.
            dao.LoadGISGMPPayment(null, null, 1, out charges, out quittances, out payments, out created);
            Uow.SaveChanges();
            Assert.Equal(0, created);
            using (var uow = new UnitOfWork(false))
            {
                Assert.Single(new GISGMPPaymentDAO(uow).GetByUIP("P1"));
                Assert.Single(uow.DbSet<KnownPayment>());
            }
        }

        [Fact]
        public void CheckLoadPaymentByPeriod_Codes()
        {
            var dao = new GISGMPPaymentDAO(Uow);
            var check = new CheckResult { CreatedPayment = 5 };
            // A missing charge gives NoGisgmpCharge and also resets CreatedPayment from 5 to null.
            Assert.Equal((int)CheckGisgmpPaymentResult.NoGisgmpCharge, dao.CheckLoadPaymentByPeriod(null, Payment("P1"), ref check));
            Assert.Null(check.CreatedPayment);
            Assert.Equal((int)CheckGisgmpPaymentResult.NoGisgmpPaymentFound, dao.CheckLoadPaymentByPeriod(charge, null, ref check));
            // ChangeStatus "3" gives HasCancel even though this bare charge has no person, so the
            // cancel check comes before the person check.
            Assert.Equal((int)CheckGisgmpPaymentResult.HasCancel, dao.CheckLoadPaymentByPeriod(new GISGMPCharge { ChangeStatus = "3" }, Payment("P1"), ref check));
            // The same bare charge with ChangeStatus "1" now fails on the missing person.
            Assert.Equal((int)CheckGisgmpPaymentResult.NoPersonOrNoPersonNumberGisgmpPaymentExists, dao.CheckLoadPaymentByPeriod(new GISGMPCharge { ChangeStatus = "1" }, Payment("P1"), ref check));
            Assert.Equal((int)CheckGisgmpPaymentResult.KbkMismatchGisGmpPaymentExists, dao.CheckLoadPaymentByPeriod(charge, Payment("P1", kbk: "K2"), ref check));
            // An amount of 100, set against the matching 85000, gives the sums mismatch.
            Assert.Equal((int)CheckGisgmpPaymentResult.SumsMismatchGisgmpPaymentExists, dao.CheckLoadPaymentByPeriod(charge, Payment("P1", amount: 100), ref check));
            // A fully matching pair returns the literal 21, which no named
            // CheckGisgmpPaymentResult member covers in these assertions, and counts one created
            // payment.
            Assert.Equal(21, dao.CheckLoadPaymentByPeriod(charge, Payment("P1"), ref check));
            Assert.Equal(1, check.CreatedPayment);
            Assert.Equal(0, check.AlreadyExistsPayment);
            // Repeating the same pair returns 21 again, but the count moves to
            // AlreadyExistsPayment and AlreadyExistsGisgmpPayment, and CreatedPayment drops to 0.
            Assert.Equal(21, dao.CheckLoadPaymentByPeriod(charge, Payment("P1"), ref check));
            Assert.Equal(0, check.CreatedPayment);
            Assert.Equal(1, check.AlreadyExistsPayment);
            Assert.Equal(1, check.AlreadyExistsGisgmpPayment);
        }

        [Fact]
        public void CreatePaymentDocumentByGisGmpPayment_CreatedExistingAndRefused()
        {
            using (var uow = new UnitOfWork(false))
            {
                var dao = new GISGMPPaymentDAO(uow);
                long id = 0;
                // With the true flag the document gets type "КВ"; the result is a fixed message,
                // and id, written through ref, is no longer 0.
                Assert.Equal("Платеж создан!", dao.CreatePaymentDocumentByGisGmpPayment(Payment("P1"), true, person.Id, 42, ref id));
                Assert.NotEqual(0, id);
                Assert.Equal("КВ", uow.DbSet<KnownPayment>().Include("PaymentDocumentType").Single().PaymentDocumentType.ShortName);
                // A second call for the same payment and person returns the duplicate message
                // instead of creating another document.
                Assert.Equal("Такой платежный документ уже имеется по данному лицу!", dao.CreatePaymentDocumentByGisGmpPayment(Payment("P1"), true, person.Id, 42, ref id));
            }
            using (var uow = new UnitOfWork(false))
            {
                var dao = new GISGMPPaymentDAO(uow);
                long id = 0;
                // Refusals come back as text naming the OKATO that is missing from the current
                // inspectorate's list, or the KBK that is missing from the system list.
                Assert.Contains("ОКАТО, отсутствующим в справочнике текущей инспекции: 11111111", dao.CreatePaymentDocumentByGisGmpPayment(Payment("P2", okato: "11111111"), false, person.Id, 42, ref id));
                Assert.Contains("КБК, отсутствующим в справочнике системы: K9", dao.CreatePaymentDocumentByGisGmpPayment(Payment("P3", kbk: "K9"), false, person.Id, 42, ref id));
                // A null payment gives the "not created" text, trailing space included, and id
                // stays 0.
                Assert.Equal("Платеж не создан! ", dao.CreatePaymentDocumentByGisGmpPayment(null, false, person.Id, 42, ref id));
                Assert.Equal(0, id);
            }
        }

        [Fact]
        public void CreatePaymentDocumentsByGisGmpPaymentList_CountsAndBindsThePerson()
        {
            var dao = new GISGMPPaymentDAO(Uow);
            // Stores P1 to P3 as payment rows; CreateGISGMPPayment takes the unit of work as an
            // explicit argument.
            var stored = new[] { "P1", "P2", "P3" }.Select(x => dao.CreateGISGMPPayment(Uow, Payment(x))).ToList();
            Uow.SaveChanges();
            // Gives P1 a document in advance, so the list call below finds it already present for
            // the person.
            new GISGMPPaymentDAO(new UnitOfWork(false)).CreatePaymentDocumentsByGisGmpPaymentList(new List<GISGMPPayment> { stored[0] }, true, person.Id, 42);
            // P4 has the unknown KBK "K9" and is never stored; inserting it at index 1 places it
            // among the stored rows.
            stored.Insert(1, Payment("P4", kbk: "K9"));

            var listUow = new UnitOfWork(false);
            var text = new GISGMPPaymentDAO(listUow).CreatePaymentDocumentsByGisGmpPaymentList(stored, true, person.Id, 42);
            listUow.SaveChanges();

            // The four chosen payments split into 2 created (P2, P3), 1 already present (P1) and 1
            // refused for a missing reference (P4).
            Assert.Equal("Было выбрано платежей: 4 " + Environment.NewLine + "Создано платежей: 2" + Environment.NewLine + "Уже есть для данного лица: 1" + Environment.NewLine + "Платежей с ОКТМО или КБК, отсутствующими в справочниках: 1", text);
            using (var uow = new UnitOfWork(false))
            {
                // Three payments, P1 to P3, now point to the person, and three documents exist,
                // one per stored payment.
                Assert.Equal(3, new GISGMPPaymentDAO(uow).GetAllByPersonId(person.Id).Count);
                Assert.Equal(3, uow.DbSet<KnownPayment>().Count());
            }
        }

        [Fact]
        public void SaveMessage_WritesIntoTheFolder_NothingWithoutOne()
        {
            var folder = Path.Combine(Path.GetTempPath(), "gisgmp-messages-" + Guid.NewGuid());
            GISGMPPaymentDAO.SaveMessage("текст", "http://host/a:b", folder);
            var file = Directory.GetFiles(Path.GetDirectoryName(folder), Path.GetFileName(folder) + "\\*").Single();
            Assert.EndsWith("_httphostab.RequestErrorShafl.txt", file);
            Assert.Equal("текст", File.ReadAllText(file));
            File.Delete(file);
            Directory.Delete(folder);

            // With a null folder the call only has to complete without an exception.
            GISGMPPaymentDAO.SaveMessage("текст", "x", null);
        }
    }
}
