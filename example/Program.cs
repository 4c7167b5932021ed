/*
 * Runs one full charge cycle in a file database in the temp folder, with every step sharing one
 * unit of work. It first saves the reference rows and a portal statement. It then fills the static
 * Current context, and only after that calls the DAOs in a fixed order: create the charge, bind it
 * to the person, queue a payment in SMEVAgent.BankPayments, load payments and quittances, and read
 * the charge view row. Each later step takes values such as the UIN, payer identifier, KBK and
 * OKATO from the charge that an earlier step returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.GISGMP;
using IS.DaldeNia.DAL.SMEV;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using SqlServer;

namespace Example
{
    /// <summary>
    /// Creates a charge for a portal statement, sends it, lets the bank pay it and loads the
    /// payment and the quittance back.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            UnitOfWork.ConnectionString = SqlServerDatabase.Create(Path.Combine(Path.GetTempPath(), "gisgmp-example.db"));

            using (var uow = new UnitOfWork(false))
            {
                var inspectorate = new Inspectorate { Code = 7, Name = "Инспекция гостехнадзора", INN = "7700000001", KPP = "770001001" };
                                // The inspectorate is never added on its own: it enters through
                                // the person's navigation property, and its Id is read only after
                                // the first SaveChanges.
                                var person = new Person { Number = 1001, Inspectorate = inspectorate };
                uow.DbSet<Person>().Add(person);
                // This KBK code is the same string the paid action type below refers to, so the
                // two are linked by text, not by an Id.
                uow.DbSet<KBK>().Add(new KBK { Code = "18810807141011000110", PaymentGroup = new PaymentGroup() });
                uow.DbSet<PaymentDocumentType>().Add(new PaymentDocumentType { ShortName = "КВ" });
                var paidActionType = new PaidActionType { Fullname = "Госпошлина за регистрацию", KBK = "18810807141011000110", Price = 850 };
                uow.DbSet<PaidActionType>().Add(paidActionType);
                // Saved here because the inspector, OKATO and options below refer to
                // inspectorate.Id, which is read only after this save.
                uow.SaveChanges();
                var inspector = new Inspector { FullName = "Петров П. П.", Inspectorate_Id = inspectorate.Id };
                uow.DbSet<Inspector>().Add(inspector);
                uow.DbSet<OKATO>().Add(new OKATO { Code = "45000000", IsActive = true, IsDefault = true, Inspectorate_Id = inspectorate.Id });
                uow.DbSet<Option>().Add(new Option { Inspectorate_Id = inspectorate.Id, Number = 4, ValueData = "044525000" });
                uow.DbSet<Option>().Add(new Option { Inspectorate_Id = inspectorate.Id, Number = 16, ValueData = "40101810045250010041" });
                uow.DbSet<Option>().Add(new Option { Inspectorate_Id = inspectorate.Id, Number = 30, ValueData = "ГУ Банка России" });

                // The statement's charge is the first of the new database: its UIN is known ahead.
                var statement = new EPGUCarRegistrationStatement
                {
                    PguId = "1234567", Inspectorate = 7, NotFromPortal = false, RequestId = "R-1", Charges = new SMEVAgent().GetChargeBillId(1),
                    IsPhysical = true, PhysicalSurname = "Иванов", PhysicalFirstname = "Иван", PhysicalMiddlename = "Иванович",
                    PhysicalIdentityDocumentType = 3, PhysicalIdentityDocumentNumber = "4500 123456"
                };
                // The statement's Inspectorate holds the inspectorate's Code, 7, not its row Id;
                // the same code appears as Current.InspectorateCode "7" below.
                uow.DbSet<EPGUCarRegistrationStatement>().Add(statement);
                uow.SaveChanges();

                // The static context is filled after the statement is saved and before any DAO is
                // created, and it stays set for every call that follows.
                Current.RegionCode = 54;
                Current.Inspector = inspector;
                Current.Inspectorate = inspectorate;
                Current.InspectorateCode = "7";

                var chargeDao = new GISGMPChargeDAO(uow);
                // The paid action type is passed by Id; its Price is 850. The returned charge
                // supplies the UIN and payer identifier that the payment below repeats.
                var charge = chargeDao.AutoCreateChargeForStatement(statement, paidActionType.Id, "Регистрация", false);
                Console.WriteLine("Charge sent, UIN {0}, payer {1}", charge.BillSupplierBillID, charge.UnifiedPayerIdentifier);
                Console.WriteLine("Portal statuses: {0}", string.Join(", ", SMEVAgent.PortalStatuses.Select(x => x.StatusCode)));
                chargeDao.BindChargeToPerson(new GISGMPChargeView { Id = charge.Id }, new PersonView { Id = person.Id });

                // Copying the charge's UIN, payer identifier, KBK and OKATO ties the payment to
                // it. PaymentTypeAmount is in kopecks, so 85000 is 850.00 roubles, the Price of
                // the paid action type.
                SMEVAgent.BankPayments.Add(new GISGMPPayment
                {
                    PaymentTypePaymentIdentificationDataTypeSystemIdentifier = "10471020010005233009202612140001",
                    PaymentTypeSupplierBillID = charge.BillSupplierBillID, PaymentTypePayerIdentifier = charge.UnifiedPayerIdentifier,
                    PaymentTypeAmount = 85000, PaymentTypePaymentDate = DateTime.Now, KBK = charge.KBK, OKATO = charge.OKATO,
                    PaymentTypePaymentIdentificationDataTypeBankBIK = "044525225"
                });

                List<GISGMPCharge> charges;
                List<GISGMPQuittance> quittances;
                List<GISGMPPayment> payments;
                int created;
                // The window runs from today's midnight to now, so the payment dated DateTime.Now
                // above falls inside it.
                new GISGMPPaymentDAO(uow).LoadGISGMPPayment(DateTime.Today, DateTime.Now, inspector.Id, out charges, out quittances, out payments, out created, true, true);
                Console.WriteLine("Payments loaded: {0}, payment documents created: {1}, quittances loaded: {2}", payments.Count, created, quittances.Count);

                // Single throws unless the view returns exactly one charge for today and this
                // inspectorate.
                var row = new GISGMPChargeViewDAO(uow).GetAll(DateTime.Today, DateTime.Today, inspectorate.Id, false, false).Single();
                // The price comes from the entity's Money, which is BillTotalAmount / 100, so
                // 85000 prints as 850.00. The paid sum comes from the view row.
                Console.WriteLine("Charge {0}: price {1:0.00} roubles, paid {2:0.00}, quittance status: {3}", row.BillSupplierBillID, charge.Money, row.UsedAmountMoney, row.QuittanceStatusText);
            }
        }
    }
}
