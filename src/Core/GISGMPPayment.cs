/*
 * Payment entity as loaded. It holds the payee, the budget indexes, the bank identification data,
 * the signature and version, and a link to a person. GISGMPPaymentForPerson derives from it
 * without adding members.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A payment loaded from GIS GMP; amounts in kopecks.
    /// </summary>
    public class GISGMPPayment
    {
        public long Id { get; set; }
        public string ChangeStatus { get; set; }
        public string KBK { get; set; }
        public string OKATO { get; set; }
        public string PayeeINN { get; set; }
        public string PayeeKPP { get; set; }
        /// <summary>
        /// Kopecks: the example's 85000 is 850.00 roubles.
        /// </summary>
        public long? PaymentTypeAmount { get; set; }
        public string PaymentTypeApplicationID { get; set; }
        public string PaymentTypeNarrative { get; set; }
        public string PaymentTypePayeeBankAccAccountNumber { get; set; }
        public string PaymentTypePayeeBankAccBIK { get; set; }
        /// <summary>
        /// In the example this is copied from the charge's UnifiedPayerIdentifier, so both hold the
        /// same text.
        /// </summary>
        public string PaymentTypePayerIdentifier { get; set; }
        public string PaymentTypePayerPA { get; set; }
        public string PaymentTypePayerName { get; set; }
        public DateTime? PaymentTypePaymentDate { get; set; }
        /// <summary>
        /// The UIN of the charge being paid; the example copies it from BillSupplierBillID.
        /// </summary>
        public string PaymentTypeSupplierBillID { get; set; }
        public string PaymentTypeBudgetIndexPaymentType { get; set; }
        public string PaymentTypeBudgetIndexPurpose { get; set; }
        public string PaymentTypeBudgetIndexStatus { get; set; }
        public string PaymentTypeBudgetIndexTaxDocDate { get; set; }
        public string PaymentTypeBudgetIndexTaxDocNumber { get; set; }
        public string PaymentTypeBudgetIndexTaxPeriod { get; set; }
        public string PaymentTypePaymentIdentificationDataTypeBankBIK { get; set; }
        public string PaymentTypePaymentIdentificationDataTypeBankCorrespondentBankAccount { get; set; }
        public string PaymentTypePaymentIdentificationDataTypeBankName { get; set; }
        public string PaymentTypePaymentIdentificationDataTypeBankSWIFT { get; set; }
        public string PaymentTypePaymentIdentificationDataTypeSystemIdentifier { get; set; }
        public string PaymentTypePaymentIdentificationDataTypeUFK { get; set; }
        public string RecipientServicesIdentifierField { get; set; }
        public string Signature { get; set; }
        public string Version { get; set; }
        public string AccDocNumber { get; set; }
        /// <summary>
        /// Person_Id holds the key, and Person is the navigation to the same row.
        /// </summary>
        public long? Person_Id { get; set; }
        public Person Person { get; set; }
    }
}
