// Stand-in for the exchange with GIS GMP and the state portal over SMEV. It keeps, for the
// process, what it was sent (charges, quittance requests, portal statuses) and the payments that a
// bank made (tests and the example add them to BankPayments), and answers from that.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common.Delegates;

namespace IS.DaldeNia.DAL.SMEV
{
    public class SMEVAgent
    {
        public class PortalStatus
        {
            public string PguId { get; set; }
            public string Author { get; set; }
            public string Text { get; set; }
            public int StatusCode { get; set; }
            public string PackageId { get; set; }
        }

        /// <summary>
        /// The 8-digit participant code that starts each UIN.
        /// </summary>
        public static string ParticipantCode { get; set; } = "18810000";

        public static readonly List<GISGMPPayment> BankPayments = new List<GISGMPPayment>();
        public static readonly Dictionary<string, GISGMPCharge> Charges = new Dictionary<string, GISGMPCharge>();
        public static readonly Dictionary<string, List<string>> QuittanceRequests = new Dictionary<string, List<string>>();
        public static readonly List<PortalStatus> PortalStatuses = new List<PortalStatus>();
        private static long lastRequestId;

        public SMEVAgent()
        {
        }

        public SMEVAgent(bool isSmev3)
        {
        }

        /// <summary>
        /// A new UIN: the participant code, the id in 11 digits and the GIS GMP check digit.
        /// </summary>
        public string GetChargeBillId(long id)
        {
            var uin = ParticipantCode + id.ToString("D11");
            var check = CheckDigit(uin, 1);
            if (check == 10)
                check = CheckDigit(uin, 3);
            return uin + (check == 10 ? 0 : check);
        }

        private static int CheckDigit(string digits, int firstWeight)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
                sum += (digits[i] - '0') * ((firstWeight - 1 + i) % 10 + 1);
            return sum % 11;
        }

        public void AddCharge(GISGMPCharge charge, CreateEpguStatus8WithSend createEpguStatus8WithSend)
        {
            Charges[charge.BillSupplierBillID] = (GISGMPCharge)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(charge, null);
            if (createEpguStatus8WithSend != null && !string.IsNullOrEmpty(charge.PguId))
                createEpguStatus8WithSend(charge.PguId, SetStatusEPGUSmev3);
        }

        public List<GISGMPPayment> RequestPayments(DateTime? beginDate, DateTime? endDate, long inspectorId, ref SMEVQuestion question)
        {
            question = new SMEVQuestion { Type = "ГИС ГМП Платежи", Inspector_Id = inspectorId };
            return BankPayments.Where(x => (beginDate == null || x.PaymentTypePaymentDate >= beginDate) && (endDate == null || x.PaymentTypePaymentDate <= endDate)).ToList();
        }

        private static List<GISGMPPayment> PaymentsOf(string uin)
        {
            List<string> linked;
            QuittanceRequests.TryGetValue(uin, out linked);
            return BankPayments.Where(x => x.PaymentTypeSupplierBillID == uin || (linked != null && linked.Contains(x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier))).ToList();
        }

        private static IEnumerable<GISGMPQuittance> QuittancesOf(GISGMPCharge charge)
        {
            var payments = PaymentsOf(charge.BillSupplierBillID);
            var total = charge.BillTotalAmount.GetValueOrDefault();
            var balance = total - payments.Sum(x => x.PaymentTypeAmount.GetValueOrDefault());
            return payments.Select(p => new GISGMPQuittance
            {
                SupplierBillID = charge.BillSupplierBillID,
                PayerIdentifier = charge.UnifiedPayerIdentifier,
                KBK = charge.KBK,
                OKATO = charge.OKATO,
                PayeeINN = charge.BillSupplierOrgInfoINN,
                PayeeKPP = charge.BillSupplierOrgInfoKPP,
                PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier = p.PaymentTypePaymentIdentificationDataTypeSystemIdentifier,
                PaymentIdentificationDataPaymentIdentificationDataTypeBankName = p.PaymentTypePaymentIdentificationDataTypeBankName,
                PaymentIdentificationDataPaymentIdentificationDataTypeBankBIK = p.PaymentTypePaymentIdentificationDataTypeBankBIK,
                PaymentIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount = p.PaymentTypePaymentIdentificationDataTypeBankCorrespondentBankAccount,
                PaymentIdentificationDataPaymentIdentificationDataTypeBankSWIFT = p.PaymentTypePaymentIdentificationDataTypeBankSWIFT,
                PaymentIdentificationDataPaymentIdentificationDataTypeUFK = p.PaymentTypePaymentIdentificationDataTypeUFK,
                AmountPayment = p.PaymentTypeAmount,
                Balance = balance,
                BillStatus = balance == 0 ? "1" : "2",
                CreationDate = DateTime.Now
            });
        }

        public List<GISGMPQuittance> RequestQuittances(DateTime? beginDate, DateTime? endDate)
        {
            return Charges.Values.Where(x => (beginDate == null || x.BillBillDate >= beginDate) && (endDate == null || x.BillBillDate <= endDate)).SelectMany(QuittancesOf).ToList();
        }

        public List<GISGMPQuittance> RequestQuittances(List<string> payerIdentifiers, long personId)
        {
            return Charges.Values.Where(x => payerIdentifiers.Contains(x.UnifiedPayerIdentifier)).SelectMany(QuittancesOf).ToList();
        }

        public List<GISGMPQuittance> RequestQuittancesByCharge(string uin, string kind)
        {
            GISGMPCharge charge;
            return Charges.TryGetValue(uin, out charge) ? QuittancesOf(charge).ToList() : new List<GISGMPQuittance>();
        }

        /// <summary>
        /// Links the payments to the charge (a manual quittance); an unknown UIN or payment is
        /// refused.
        /// </summary>
        public void SendQuittance(string uin, string[] paymentIds, out long? smevId)
        {
            if (!Charges.ContainsKey(uin))
                throw new InvalidOperationException("Начисление " + uin + " не найдено в ГИС ГМП");
            foreach (var id in paymentIds)
                if (!BankPayments.Any(x => x.PaymentTypePaymentIdentificationDataTypeSystemIdentifier == id))
                    throw new InvalidOperationException("Платеж " + id + " не найден в ГИС ГМП");
            if (!QuittanceRequests.ContainsKey(uin))
                QuittanceRequests[uin] = new List<string>();
            QuittanceRequests[uin].AddRange(paymentIds);
            smevId = ++lastRequestId;
        }

        public int RequestChargeStatus(List<string> uins)
        {
            GISGMPCharge charge;
            if (!Charges.TryGetValue(uins[0], out charge))
                return -1;
            var latest = QuittancesOf(charge).LastOrDefault();
            return latest == null ? -1 : int.Parse(latest.BillStatus);
        }

        public string SetStatusEPGUSmev3(string pguId, string author, string text, DateTime statusDate, int statusCode, string inspectorateCode)
        {
            var status = new PortalStatus { PguId = pguId, Author = author, Text = text, StatusCode = statusCode, PackageId = Guid.NewGuid().ToString() };
            PortalStatuses.Add(status);
            return status.PackageId;
        }

        public void Smev29SendStatus(string url, string requestId, int statusCode, string uin, string author, string post, bool isTest, string inspectorateCode)
        {
            PortalStatuses.Add(new PortalStatus { PguId = requestId, Author = author, Text = uin, StatusCode = statusCode });
        }
    }
}
