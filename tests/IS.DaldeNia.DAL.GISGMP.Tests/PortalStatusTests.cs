/*
 * Tests of the portal status calls made when a statement's charges are issued ("wait for payment")
 * and when they are paid. The setup stores one inspectorate, two inspectors, statement "12345"
 * with request "R1" and charge "U1". It points the UrlZIPIDGISGMP option at a local
 * TaltatorOrderServiceHost and names the automatic inspector in
 * InspectorForEditingStatementStatus. Current.RegionCode picks the branch. Depending on the
 * region, the status goes to the host, whose Calls record each operation name with its arguments,
 * to a passed delegate, to the static SMEVAgent.PortalStatuses queue, or to none of these. Stored
 * statuses are read as EPGUStatementStatus rows through a separate UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.SMEV;
using IS.DaldeNia.Platform.Common;
using TaltatorOrderService;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class PortalStatusTests : TestDatabase
    {
        private readonly TaltatorOrderServiceHost service = new TaltatorOrderServiceHost();
        private readonly Inspectorate inspectorate = new Inspectorate { Code = 7, Address = "ул. Ленина, 1" };
        private readonly Inspector automatic = new Inspector { FullName = "Автоматический" };
        private readonly Inspector user = new Inspector { FullName = "Пользователь" };
        private readonly EPGUCarRegistrationStatement statement = new EPGUCarRegistrationStatement { PguId = "12345", RequestId = "R1", NotFromPortal = false, Charges = "U1", ServiceCode = "SC", CustomClaimNumber = "CC", Inspectorate = 7 };
        /// <summary>
        /// Charge "U1" belongs to statement "12345" through PguId and is listed in the statement's
        /// Charges; its BillTotalAmount of 30000 appears as 300 in a status comment.
        /// </summary>
        private readonly GISGMPCharge charge = new GISGMPCharge { BillSupplierBillID = "U1", PguId = "12345", ChangeStatus = "1", IsSended = true, BillTotalAmount = 30000 };

        public PortalStatusTests()
        {
            Uow.DbSet<Inspectorate>().Add(inspectorate);
            Uow.SaveChanges();
            // Both inspectors need the inspectorate's id, so the inspectorate is saved first.
            automatic.Inspectorate_Id = user.Inspectorate_Id = inspectorate.Id;
            Uow.DbSet<Inspector>().Add(automatic);
            Uow.DbSet<Inspector>().Add(user);
            Uow.DbSet<EPGUCarRegistrationStatement>().Add(statement);
            Uow.DbSet<GISGMPCharge>().Add(charge);
            Uow.SaveChanges();
            // SetStatusWaitForPayment and the paid check read the service address and the
            // automatic inspector from these option rows.
            SetOption(RegionOption.RegionOptions.UrlZIPIDGISGMP, service.Url);
            SetOption(RegionOption.RegionOptions.InspectorForEditingStatementStatus, automatic.Id.ToString());
            // The logged-in user is the author for most regions; regions that use the option
            // inspector show that inspector's name instead.
            Current.Inspector = user;
            Current.Inspectorate = inspectorate;
            Current.InspectorateCode = "7";
            SMEVAgent.PortalStatuses.Clear();
        }

        /// <summary>
        /// Disposes the host started for this test instance before the base class disposes its own
        /// resources.
        /// </summary>
        public override void Dispose()
        {
            service.Dispose();
            base.Dispose();
        }

        private void SetOption(int number, string value)
        {
            // The option number is the row Id in RegionOptionSet.
            Uow.ExecuteCommand("UPDATE RegionOptionSet SET ValueData = {0} WHERE Id = {1}", value, number);
        }

        private List<EPGUStatementStatus> Statuses()
        {
            using (var uow = new UnitOfWork(false))
                return uow.DbSet<EPGUStatementStatus>().Where(x => x.Object_Id == "12345").OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// sentByUser true marks a send made by a user; false marks an automatic send, which skips
        /// a repeat.
        /// </summary>
        private void Send(byte region, Platform.Common.Delegates.SetStatusEPGUSmev3Delegate smev3 = null, bool sentByUser = true)
        {
            Current.RegionCode = region;
            GISGMPChargeDAO.SetStatusWaitForPayment("12345", smev3, sentByUser);
        }

        private int CheckPaid(byte region, string billStatus = "1", GISGMPCharge paid = null)
        {
            Current.RegionCode = region;
            // Offers one quittance for "U1" with the given bill status; the last argument is false
            // in every call here.
            return new GISGMPPaymentDAO(Uow).CheckLoadPaymentByPeriodForEPGU(paid ?? charge, new List<GISGMPQuittance> { new GISGMPQuittance { SupplierBillID = "U1", BillStatus = billStatus } }, false);
        }

        /// <summary>
        /// Collects the values of one argument across all recorded calls, in call order.
        /// </summary>
        private string[] Sent(string argument) => service.Calls.Select(x => x.Value[argument]).ToArray();

        [Fact]
        public void WaitForPayment_Region76_EightThenSevenToTheService()
        {
            // Region 76 sends status 8 and then 7, each with request id "R1#U1" (request id, "#",
            // bill id), but stores only the 8, under the user.
            Send(76);
            Assert.Equal(new[] { "SetStatus", "SetStatus" }, service.Calls.Select(x => x.Key));
            Assert.Equal(new[] { "8", "7" }, Sent("statusCode"));
            Assert.Equal(new[] { "R1#U1", "R1#U1" }, Sent("requestId"));
            Assert.Equal("12345", service.Calls[0].Value["orderId"]);
            Assert.Equal("Пользователь", service.Calls[0].Value["author"]);
            var status = Statuses().Single();
            Assert.Equal(8, status.StatusCode);
            Assert.Equal(user.Id, status.Inspector);
        }

        [Fact]
        public void WaitForPayment_Region71_WithClaimNumberAndAddress()
        {
            // Region 71 uses a separate operation, SetStatus71, and passes the claim number and
            // the inspectorate address.
            Send(71);
            var call = service.Calls.Single();
            Assert.Equal("SetStatus71", call.Key);
            Assert.Equal("CC", call.Value["caseNumber"]);
            Assert.Equal("ул. Ленина, 1", call.Value["inspectorateAddress"]);
            Assert.Equal("8", call.Value["statusCode"]);
        }

        [Fact]
        public void WaitForPayment_Regions44And47_ByTheOptionInspector()
        {
            // Both regions build the request id from PguId, ServiceCode and the bill id, send "0"
            // as orderId, and write the option inspector as author on the call and on the stored
            // status.
            Send(44);
            Send(47);
            Assert.Equal(new[] { "12345#SC#U1", "12345#SC#U1" }, Sent("requestId"));
            Assert.Equal(new[] { "0", "0" }, Sent("orderId"));
            Assert.Equal(new[] { "Автоматический", "Автоматический" }, Sent("author"));
            Assert.All(Statuses(), x => Assert.Equal(automatic.Id, x.Inspector));
        }

        [Fact]
        public void WaitForPayment_Region24_OneUinAndTwoWithTheFeeLine()
        {
            // With a single charge the request id is "R1" alone and the code is 8.
            Send(24);
            Assert.Equal("R1", service.Calls[0].Value["requestId"]);
            Assert.Equal("8", service.Calls[0].Value["statusCode"]);

            // A second charge plus IsTO switch region 24 to code "8888" with a comment naming both
            // amounts divided by 100: 50000 gives 500 and 30000 gives 300.
            Uow.DbSet<GISGMPCharge>().Add(new GISGMPCharge { BillSupplierBillID = "U2", PguId = "12345", ChangeStatus = "1", IsSended = true, BillTotalAmount = 50000 });
            statement.Charges = "U1, U2";
            statement.IsTO = true;
            Uow.SaveChanges();
            Send(24);
            Assert.Equal("8888", service.Calls[1].Value["statusCode"]);
            Assert.Contains("Госпошлина 500 руб.", service.Calls[1].Value["comment"]);
            Assert.Contains("Сбор 300 руб.", service.Calls[1].Value["comment"]);
            Assert.Equal(2, Statuses().Count);
        }

        [Fact]
        public void WaitForPayment_Regions2And29()
        {
            // Region 2 sends an empty comment and the option inspector as author.
            Send(2);
            Assert.Equal("", service.Calls.Single().Value["comment"]);
            Assert.Equal("Автоматический", service.Calls.Single().Value["author"]);
            // Region 29 calls no service: it queues a PortalStatus with code 12, the request id as
            // PguId and the bill id as Text, and still stores a status.
            Send(29);
            var status = SMEVAgent.PortalStatuses.Single();
            Assert.Equal(12, status.StatusCode);
            Assert.Equal("R1", status.PguId);
            Assert.Equal("U1", status.Text);
            Assert.Equal(2, Statuses().Count);
        }

        [Fact]
        public void WaitForPayment_Smev3Regions_WithAndWithoutTheDelegate()
        {
            var delegated = new List<int>();
            // SMEV3 regions call the delegate when one is passed: 59 passes code 8 only, 54 passes
            // 8 and then 7, and the delegate's return value becomes the stored PackageId.
            Send(59, (pguId, author, text, date, code, inspectorateCode) => { delegated.Add(code); return "P59"; });
            Assert.Equal(new[] { 8 }, delegated);
            Send(54, (pguId, author, text, date, code, inspectorateCode) => { delegated.Add(code); return "P54"; });
            Assert.Equal(new[] { 8, 8, 7 }, delegated);
            // Without a delegate, region 54 queues both codes in PortalStatuses, and the stored
            // status takes the PackageId of the first queued entry.
            Send(54);
            Assert.Equal(new[] { 8, 7 }, SMEVAgent.PortalStatuses.Select(x => x.StatusCode));
            Assert.Equal(new[] { "P59", "P54", SMEVAgent.PortalStatuses[0].PackageId }, Statuses().Select(x => x.PackageId));
            Assert.Empty(service.Calls);
        }

        [Fact]
        public void WaitForPayment_NothingFor35And50_OnlyLocallyForLocalStatus()
        {
            // Regions 35 and 50 neither store nor send a waiting status.
            Send(35);
            Send(50);
            Assert.Empty(Statuses());
            // With "LOCALSTATUS" in place of a URL, the status is only stored and the host
            // receives no call.
            SetOption(RegionOption.RegionOptions.UrlZIPIDGISGMP, "LOCALSTATUS");
            Send(76);
            Assert.Single(Statuses());
            Assert.Empty(service.Calls);
        }

        [Fact]
        public void WaitForPayment_RepeatSkippedOnlyForAnAutomaticSend()
        {
            // Two automatic sends store one status, while a user send stores another even though
            // one already exists.
            Send(54, null, false);
            Send(54, null, false);
            Assert.Single(Statuses());
            Send(54, null, true);
            Assert.Equal(2, Statuses().Count);
            // A charge without ChangeStatus makes the send throw Exception, whose inner exception
            // says the status may not be empty.
            Uow.ExecuteCommand("UPDATE GISGMPChargeSet SET ChangeStatus = NULL");
            var error = Assert.Throws<Exception>(() => Send(54, null, false));
            Assert.Contains("статус начисления не может быть пустой", error.InnerException.Message);
        }

        [Fact]
        public void WaitForPayment_ServiceRefusalIsAnError_AndNothingIsSaved()
        {
            // Without a RequestId, region 2 throws an ApplicationException about the missing
            // request id, and no status row is left.
            Uow.ExecuteCommand("UPDATE EPGUCarRegistrationStatementSet SET RequestId = NULL");
            var error = Assert.Throws<ApplicationException>(() => Send(2));
            Assert.Contains("Не указан идентификатор запроса", error.Message);
            Assert.Empty(Statuses());
        }

        [Fact]
        public void Paid_Region76_StatusesNotificationsAndTheOptionInspector()
        {
            // A paid charge in region 76 returns 21 and sends "88" and then "7" with the comment
            // "Оплачено". It also switches Current.Inspector to the option inspector, stores 88
            // under that inspector and adds two notifications naming "U1".
            Assert.Equal(21, CheckPaid(76));
            Assert.Equal(new[] { "88", "7" }, Sent("statusCode"));
            Assert.Equal("Оплачено", service.Calls[0].Value["comment"]);
            Assert.Equal(automatic.FullName, Current.Inspector.FullName);
            var status = Statuses().Single();
            Assert.Equal(88, status.StatusCode);
            Assert.Equal(automatic.Id, status.Inspector);
            using (var uow = new UnitOfWork(false))
                Assert.Equal(2, uow.DbSet<Notification>().Count(x => x.Text.Contains("U1")));
        }

        [Fact]
        public void Paid_OtherRegionBranches()
        {
            Assert.Equal(21, CheckPaid(71));
            Assert.Equal("SetStatus71", service.Calls.Last().Key);
            // Region 44 with bill status "5" builds "12345#SC" without the bill id; region 35,
            // silent while waiting, sends "88" once the charge is paid.
            Assert.Equal(21, CheckPaid(44, "5"));
            Assert.Equal("12345#SC", service.Calls.Last().Value["requestId"]);
            Assert.Equal(21, CheckPaid(35));
            Assert.Equal("88", service.Calls.Last().Value["statusCode"]);
            // Region 54 queues a PortalStatus with the text "Оплачено"; each of the six calls
            // stores one status.
            Assert.Equal(21, CheckPaid(54));
            Assert.Equal("Оплачено", SMEVAgent.PortalStatuses.Single().Text);
            Assert.Equal(21, CheckPaid(2));
            Assert.Equal("R1", service.Calls.Last().Value["requestId"]);
            Assert.Equal(21, CheckPaid(29));
            Assert.Equal(6, Statuses().Count);
        }

        [Fact]
        public void Paid_ReturnsZeroOrSix_AndNeedsTheOptionInspector()
        {
            // The result is 0 when the passed charge has no PguId, when its PguId matches no
            // statement, and for region 10.
            Assert.Equal(0, CheckPaid(76, paid: new GISGMPCharge { BillSupplierBillID = "U1" }));
            Assert.Equal(0, CheckPaid(76, paid: new GISGMPCharge { BillSupplierBillID = "U1", PguId = "999" }));
            Assert.Equal(0, CheckPaid(10));
            // A second charge "U2" on the statement, without ChangeStatus or IsSended, changes the
            // result from 21 to 6.
            Uow.DbSet<GISGMPCharge>().Add(new GISGMPCharge { BillSupplierBillID = "U2", PguId = "12345" });
            Uow.SaveChanges();
            Assert.Equal(6, CheckPaid(76));
            // With the option set to "0", the paid check throws ApplicationException.
            SetOption(RegionOption.RegionOptions.InspectorForEditingStatementStatus, "0");
            Assert.Throws<ApplicationException>(() => CheckPaid(76));
        }

        [Fact]
        public void AfterLoad_TakesTheChargesOfTheQuittances()
        {
            Uow.DbSet<EPGUCarRegistrationStatement>().Add(new EPGUCarRegistrationStatement { PguId = "67890", RequestId = "R2", NotFromPortal = false, Charges = "U2", Inspectorate = 7 });
            Uow.DbSet<GISGMPCharge>().Add(new GISGMPCharge { BillSupplierBillID = "U2", PguId = "67890", ChangeStatus = "1", IsSended = true });
            Uow.SaveChanges();
            var quittances = new[] { "U9", "U1", "U2" }.Select(x => new GISGMPQuittance { SupplierBillID = x, BillStatus = "1" }).ToList();
            var dao = new GISGMPPaymentDAO(Uow);

            // Regions 2 and 29 handle only a charge passed in: after a load there is none.
            Current.RegionCode = 2;
            dao.AfterLoadGISGMPPayment(quittances, false);
            Current.RegionCode = 29;
            dao.AfterLoadGISGMPPayment(quittances, false);
            Assert.Empty(Statuses());
            Assert.Empty(service.Calls);

            // The first quittance's charge is unknown; each statement gets its own charge's UIN.
            Current.RegionCode = 76;
            dao.AfterLoadGISGMPPayment(quittances, false);
            Assert.Equal(new[] { "R1#U1", "R1#U1", "R2#U2", "R2#U2" }, Sent("requestId"));
            // Each statement gets two calls, and two notifications name U2 together with statement
            // 67890.
            using (var uow = new UnitOfWork(false))
                Assert.Equal(2, uow.DbSet<Notification>().Count(x => x.Text.Contains("U2 по заявлению №67890")));
        }
    }
}
