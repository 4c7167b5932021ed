/*
 * Quittance entity linking a charge, by SupplierBillID, to a payment. It holds the payee, the KBK
 * and OKATO, the balance, and the annulment flag. It keeps two parallel sets of bank
 * identification data, one prefixed Income and one prefixed Payment, which carry the same six
 * fields each.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A quittance (квитирование) of a charge by a payment; amounts in kopecks.
    /// </summary>
    public class GISGMPQuittance
    {
        public long Id { get; set; }
        /// <summary>
        /// Matches the charge's BillSupplierBillID.
        /// </summary>
        public string SupplierBillID { get; set; }
        public string ApplicationID { get; set; }
        public string PayeeINN { get; set; }
        public string PayeeKPP { get; set; }
        public string KBK { get; set; }
        public string OKATO { get; set; }
        /// <summary>
        /// A long in kopecks; GISGMPQuittanceView exposes a decimal BalanceText instead.
        /// </summary>
        public long? Balance { get; set; }
        public string PayerIdentifier { get; set; }
        public DateTime? CreationDate { get; set; }
        public string BillStatus { get; set; }
        public string IncomeIdentificationDataPaymentIdentificationDataTypeBankName { get; set; }
        public string IncomeIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount { get; set; }
        public string IncomeIdentificationDataPaymentIdentificationDataTypeBankBIK { get; set; }
        public string IncomeIdentificationDataPaymentIdentificationDataTypeBankSWIFT { get; set; }
        public string IncomeIdentificationDataPaymentIdentificationDataTypeUFK { get; set; }
        public string IncomeIdentificationDataPaymentIdentificationDataTypeSystemIdentifier { get; set; }
        public string PaymentIdentificationDataPaymentIdentificationDataTypeBankName { get; set; }
        public string PaymentIdentificationDataPaymentIdentificationDataTypeBankCorrespondentBankAccount { get; set; }
        public string PaymentIdentificationDataPaymentIdentificationDataTypeBankBIK { get; set; }
        public string PaymentIdentificationDataPaymentIdentificationDataTypeBankSWIFT { get; set; }
        public string PaymentIdentificationDataPaymentIdentificationDataTypeUFK { get; set; }
        public string PaymentIdentificationDataPaymentIdentificationDataTypeSystemIdentifier { get; set; }
        public bool? Annulment { get; set; }
        public long? RefundAmount { get; set; }
        /// <summary>
        /// A long, like Balance and RefundAmount.
        /// </summary>
        public long? AmountPayment { get; set; }
        public long? Inspector_Id { get; set; }
    }
}
