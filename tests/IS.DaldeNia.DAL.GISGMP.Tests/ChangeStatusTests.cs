/*
 * Checks how the charge and refund DAOs decide, before a save, whether an object already sent must
 * go again. CheckChange compares the object with the copy that the sent-object DAO recorded, and
 * ChangeStatusBeforeSaving sets ChangeStatus and IsSended from the version string and the third
 * argument. It also covers the refusals of GISGMPSentHelper.GISGMPObjectEqual and the lookup of a
 * charge's administrative violation.
 */
using System;
using IS.DaldeNia.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class ChangeStatusTests : TestDatabase
    {
        /// <summary>
        /// Saves a charge already marked sent, together with the record of what was sent, added
        /// through GISGMPSentChargeDAO.Add; CheckChange compares against that record.
        /// </summary>
        private GISGMPCharge SentCharge()
        {
            var charge = new GISGMPCharge { BillSupplierBillID = "UIN1", BillBillFor = "Пошлина", ChangeStatus = "1", IsSended = true };
            Uow.DbSet<GISGMPCharge>().Add(charge);
            new GISGMPSentChargeDAO(Uow).Add(charge);
            Uow.SaveChanges();
            return charge;
        }

        private GISGMPRefund SentRefund()
        {
            var refund = new GISGMPRefund { RefundId = "UIV1", Reason = "Переплата", ChangeStatus = "1", IsSended = true };
            Uow.DbSet<GISGMPRefund>().Add(refund);
            new GISGMPSentRefundDAO(Uow).Add(refund);
            Uow.SaveChanges();
            return refund;
        }

        [Fact]
        public void Charge_NewScheme_ChangedGoesToTwo_UnchangedReturnsToOldStatus()
        {
            var dao = new GISGMPChargeDAO(Uow);
            var charge = SentCharge();
            Assert.False(dao.CheckChange(charge));
            // A charge with no sent record counts as unchanged.
            Assert.False(dao.CheckChange(new GISGMPCharge { BillSupplierBillID = "never sent" }));

            charge.ChangeStatus = "2";
            // Under 1.16.7 an unchanged charge goes back from ChangeStatus 2 to 1 and stays marked
            // sent.
            dao.ChangeStatusBeforeSaving(charge, "1.16.7", "1");
            Assert.Equal("1", charge.ChangeStatus);
            Assert.True(charge.IsSended);

            charge.BillBillFor = "Другое";
            Assert.True(dao.CheckChange(charge));
            // Once BillBillFor differs from the sent record, version 2.0 gives ChangeStatus 2 and
            // clears IsSended.
            dao.ChangeStatusBeforeSaving(charge, "2.0", "1");
            Assert.Equal("2", charge.ChangeStatus);
            Assert.False(charge.IsSended);
        }

        [Fact]
        public void Charge_OldScheme_SentMovesToTwo_FourToThreeIsSent()
        {
            var dao = new GISGMPChargeDAO(Uow);
            var charge = SentCharge();
            // Under 1.0.25 the sent charge moves to 2 and loses IsSended, though nothing in it
            // changed.
            dao.ChangeStatusBeforeSaving(charge, "1.0.25", "1");
            Assert.Equal("2", charge.ChangeStatus);
            Assert.False(charge.IsSended);

            charge.ChangeStatus = "3";
            dao.ChangeStatusBeforeSaving(charge, "1.0.25", "4");
            Assert.True(charge.IsSended);
        }

        [Fact]
        public void Refund_BothSchemes()
        {
            var dao = new GISGMPRefundDAO(Uow);
            var refund = SentRefund();
            Assert.Equal(refund.Id, dao.GetByUIV("UIV1").Id);
            Assert.False(dao.CheckChange(refund));
            dao.ChangeStatusBeforeSaving(refund, "1.16.7", "1");
            Assert.Equal("1", refund.ChangeStatus);
            Assert.True(refund.IsSended);

            refund.Reason = "Ошибка";
            Assert.True(dao.CheckChange(refund));
            dao.ChangeStatusBeforeSaving(refund, "0", "1");
            Assert.Equal("2", refund.ChangeStatus);
            Assert.False(refund.IsSended);

            // The reason still differs from the sent record, so under 1.0.25 the refund is reset
            // from 4 to 2 and marked unsent.
            refund.IsSended = true;
            refund.ChangeStatus = "4";
            dao.ChangeStatusBeforeSaving(refund, "1.0.25", "4");
            Assert.Equal("2", refund.ChangeStatus);
            Assert.False(refund.IsSended);
        }

        [Fact]
        public void ObjectEqual_RefusesMissingAndWrongObjects()
        {
            // A null first object, a null second object and, with the third argument true, a
            // charge paired with a sent charge each raise their own message.
            Assert.Equal("Объект №1 = null", Assert.Throws<ApplicationException>(() => GISGMPSentHelper.GISGMPObjectEqual(null, new GISGMPSentCharge())).Message);
            Assert.Contains("нет информации об успешно переданном", Assert.Throws<ApplicationException>(() => GISGMPSentHelper.GISGMPObjectEqual(new GISGMPCharge(), null)).Message);
            Assert.Equal("Переданы неправильные типы объектов!", Assert.Throws<ApplicationException>(() => GISGMPSentHelper.GISGMPObjectEqual(new GISGMPCharge(), new GISGMPSentCharge(), true)).Message);
        }

        [Fact]
        public void GetAdministrativeViolation_OnlyWithAnOperation()
        {
            var violation = new Core.Data.AdministrativeViolation();
            Uow.DbSet<Core.Data.AdministrativeViolation>().Add(violation);
            Uow.SaveChanges();
            var dao = new GISGMPChargeDAO(Uow);
            // The same instance comes back: the DAO finds the violation by Operation_Id through
            // this Uow, and a charge without an Operation_Id gives null.
            Assert.Same(violation, dao.GetAdministrativeViolation(new GISGMPCharge { Operation_Id = violation.Id }));
            Assert.Null(dao.GetAdministrativeViolation(new GISGMPCharge()));
        }
    }
}
