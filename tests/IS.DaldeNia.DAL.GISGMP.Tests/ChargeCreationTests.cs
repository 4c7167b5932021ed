/*
 * Checks how GISGMPChargeDAO builds charges from a portal car-registration statement. It covers
 * the payer identifier, budget index, purpose, amount, OKATO and payer name for an individual, an
 * entrepreneur and a legal entity, the purpose taken from the service catalog, and the refusals of
 * incomplete payer data. It also covers the automatic charge saved unsent with the inspectorate's
 * bank details. The constructor seeds the reference rows that the tests read and sets Current's
 * inspectorate and region.
 */
using System;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Constants;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class ChargeCreationTests : TestDatabase
    {
        private readonly Inspectorate inspectorate = new Inspectorate { Code = 7, Name = "Инспекция", INN = "7700000001", KPP = "770001001" };

        public ChargeCreationTests()
        {
            Uow.DbSet<Inspectorate>().Add(inspectorate);
            // Inspectorate_Id is 0 because the inspectorate has no id until SaveChanges; the
            // UPDATE below links the OKATO to it afterwards.
            Uow.DbSet<OKATO>().Add(new OKATO { Code = "45000000", IsActive = true, IsDefault = true, Inspectorate_Id = 0 });
            Uow.DbSet<IdentityDocumentType>().Add(new IdentityDocumentType { Code = 3, Name = "Паспорт гражданина РФ" });
            Uow.DbSet<IdentityDocumentType>().Add(new IdentityDocumentType { Code = 10, Name = "Дипломатический паспорт" });
            Uow.DbSet<GISGMPServiceCatalog>().Add(new GISGMPServiceCatalog { Code = "S2", Name = "Услуга из справочника", IsActive = true });
            Uow.SaveChanges();
            Uow.ExecuteCommand("UPDATE OKATOSet SET Inspectorate_Id = {0}", inspectorate.Id);
            // Service S1 is named Регистрация here, and CreateCharge uses that name as BillBillFor
            // when no catalog code is given.
            Uow.ExecuteCommand("INSERT INTO EPGUServiceSet (ServiceCode, OperationTypeName) VALUES ({0}, {1})", "S1", "Регистрация");
            Current.Inspectorate_Id = inspectorate.Id;
            Current.RegionCode = 54;
        }

        private static EPGUCarRegistrationStatement Individual(int? type = 3, string number = "1234 567890")
        {
            return new EPGUCarRegistrationStatement { PguId = "100", ServiceCode = "S1", IsPhysical = true, PhysicalIdentityDocumentType = type, PhysicalIdentityDocumentNumber = number, PhysicalSurname = "Иванов", PhysicalFirstname = "Иван", PhysicalMiddlename = "Иванович" };
        }

        private static EPGUCarRegistrationStatement Legal(string inn = "1234567890", string kpp = "123456789")
        {
            return new EPGUCarRegistrationStatement { PguId = "101", ServiceCode = "S1", IsPhysical = false, JuridicalInn = inn, JuridicalKpp = kpp, JuridicalName = "ООО Ромашка" };
        }

        [Fact]
        public void CreateCharge_Individual_Entrepreneur_AndLegalEntity()
        {
            var dao = new GISGMPChargeDAO(Uow);
            var charge = dao.CreateCharge(Individual(), null, 350);
            // The identifier is 101, then the document number without its space zero-padded to 20
            // digits, then 643: 101 + 00000000001234567890 + 643.
            Assert.Equal("10100000000001234567890643", charge.UnifiedPayerIdentifier);
            Assert.Equal("02;1234567890", charge.BudgetIndexTaxDocNumber);
            Assert.Equal("24", charge.BudgetIndexStatus);
            Assert.Equal("Регистрация", charge.BillBillFor);
            // The amount 350 is stored multiplied by 100.
            Assert.Equal(35000, charge.BillTotalAmount);
            Assert.Equal("45000000", charge.OKATO);
            Assert.Equal("Иванов Иван Иванович", charge.PayerName);

            var entrepreneur = Individual();
            entrepreneur.PhysicalPersonGroup = PhysicalPersonTypeConsts.IP;
            // Only the person group differs from the first payer, and the status goes from 24 to
            // 08.
            Assert.Equal("08", dao.CreateCharge(entrepreneur).BudgetIndexStatus);

            var legal = dao.CreateCharge(Legal());
            // The identifier is 2, then the 10-digit INN, then the 9-digit KPP: 2 + 1234567890 +
            // 123456789.
            Assert.Equal("21234567890123456789", legal.UnifiedPayerIdentifier);
            Assert.Equal("08", legal.BudgetIndexStatus);
            Assert.Equal("0", legal.BudgetIndexTaxDocNumber);
            // No amount was passed, so the total is 0.
            Assert.Equal(0, legal.BillTotalAmount);
            Assert.Equal("ООО Ромашка", legal.PayerName);
        }

        [Fact]
        public void CreateCharge_NamesTheServiceFromTheCatalog()
        {
            var dao = new GISGMPChargeDAO(Uow);
            Assert.Equal("Услуга из справочника", dao.CreateCharge(Individual(), "S2").BillBillFor);
            // An unknown catalog code leaves BillBillFor null instead of falling back to the name
            // of service S1.
            Assert.Null(dao.CreateCharge(Individual(), "S9").BillBillFor);
            Current.RegionCode = 50;
            var charge = dao.CreateCharge(Individual(), "S2");
            Assert.Equal("Услуга из справочника", charge.BillBillFor);
            Assert.Equal("S2", charge.SrvCode);
        }

        [Fact]
        public void CreateCharge_RefusesIncompletePayers()
        {
            var dao = new GISGMPChargeDAO(Uow);
            Assert.Contains("номер документа", Assert.Throws<ApplicationException>(() => dao.CreateCharge(Individual(number: " "))).Message);
            Assert.Contains("тип документа", Assert.Throws<ApplicationException>(() => dao.CreateCharge(Individual(type: null))).Message);
            // Type 10 is in IdentityDocumentType yet is refused with its name in the message, so
            // being in that table alone is not enough.
            Assert.Contains("Дипломатический паспорт не найден", Assert.Throws<ApplicationException>(() => dao.CreateCharge(Individual(type: 10))).Message);
            Assert.Equal("Отсутствует ИНН!", Assert.Throws<ApplicationException>(() => dao.CreateCharge(Legal(inn: ""))).Message);
            Assert.Equal("Отсутствует КПП!", Assert.Throws<ApplicationException>(() => dao.CreateCharge(Legal(kpp: null))).Message);
        }

        [Fact]
        public void AutoCreateChargeForStatement_SavesTheChargeUnsent()
        {
            var paidActionType = new PaidActionType { Fullname = "Госпошлина", KBK = "18810807141011000110", Price = 850, PaymentGroup_Id = 3 };
            Uow.DbSet<PaidActionType>().Add(paidActionType);
            // The asserts below show these options filling the supplier's bank fields: option 4
            // gives the BIK, 16 the account and 30 the bank name.
            foreach (var option in new[] { new Option { Number = 4, ValueData = "044525000" }, new Option { Number = 16, ValueData = "40101810" }, new Option { Number = 30, ValueData = "Отделение" } })
            {
                option.Inspectorate_Id = inspectorate.Id;
                Uow.DbSet<Option>().Add(option);
            }
            Uow.SaveChanges();
            // This is an UPDATE, so the region option row with that Id must already exist, or the
            // correspondent account assert fails.
            Uow.ExecuteCommand("UPDATE RegionOptionSet SET ValueData = {0} WHERE Id = {1}", "30101810", RegionOption.RegionOptions.CorrespondentAccount);
            var statement = Legal();
            // 7 is the seeded inspectorate's Code.
            statement.Inspectorate = 7;

            var charge = new GISGMPChargeDAO(Uow).AutoCreateChargeForStatement(statement, paidActionType.Id, "Регистрация", true, false);

            // A fresh unit of work reads what was stored, not the entity that this test's Uow
            // tracks.
            using (var uow = new UnitOfWork(false))
            {
                var stored = new GISGMPChargeDAO(uow).GetById(charge.Id);
                // No UIN is assigned yet; with ChangeStatus 1 and IsSended false, the charge waits
                // to be sent.
                Assert.Null(stored.BillSupplierBillID);
                // The purpose is the given name prefixed with (портал).
                Assert.Equal("(портал)Регистрация", stored.BillBillFor);
                Assert.Equal("1.16.7", stored.BillVersion);
                Assert.Equal("21234567890123456789", stored.UnifiedPayerIdentifier);
                Assert.Equal("044525000", stored.BillSupplierOrgInfoAccountBankBIK);
                Assert.Equal("40101810", stored.BillSupplierOrgInfoAccountAccount);
                Assert.Equal("Отделение", stored.BillSupplierOrgInfoAccountBankName);
                Assert.Equal("30101810", stored.BillSupplierOrgInfoAccountBankCorrespondentBankAccount);
                // This is the price 850 multiplied by 100; the view gives it back as 850.00.
                Assert.Equal(85000, stored.BillTotalAmount);
                Assert.Equal(850.00m, new GISGMPChargeViewDAO(uow).GetById(charge.Id).BillTotalAmountMoney);
                Assert.Null(stored.MultiplierSize);
                Assert.Equal("1", stored.ChangeStatus);
                Assert.False(stored.IsSended);
            }
            // An unknown paid action type id is refused, and the message names that id.
            var error = Assert.Throws<ApplicationException>(() => new GISGMPChargeDAO(Uow).AutoCreateChargeForStatement(statement, 999, "x", true, false));
            Assert.Contains("999", error.Message);
        }
    }
}
