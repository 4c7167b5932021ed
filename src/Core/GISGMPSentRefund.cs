/*
 * Holds a refund as it was sent to GIS GMP. UnitOfWork maps it to the table GISGMPSentRefundSet
 * with Id as its key, because UnitOfWorkBase names each table after its type with "Set" added. The
 * fields fall into three groups: send bookkeeping (change status and date, sent flag, package id,
 * error text, send date), links to an inspectorate, inspector and person held as bare ids, and the
 * refund's own data flattened into columns that start with Refund.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// The copy of a refund as it was successfully sent to GIS GMP.
    /// </summary>
    public class GISGMPSentRefund
    {
        public long Id { get; set; }
        public string RefundId { get; set; }
        public string ChangeStatus { get; set; }
        public DateTime? ChangeDate { get; set; }
        public bool IsSended { get; set; }
        public string PackageId { get; set; }
        public string ErrorText { get; set; }
        public string BudgetLevel { get; set; }
        /// <summary>
        /// These are bare foreign-key values with no navigation properties, so a related
        /// Inspectorate, Inspector or Person has to be loaded through its own DAO by this id.
        /// </summary>
        public long? Inspectorate_Id { get; set; }
        public long? Inspector_Id { get; set; }
        public long? Person_Id { get; set; }
        public string KBK { get; set; }
        public string OKATO { get; set; }
        public string Reason { get; set; }
        public string Version { get; set; }
        public DateTime? RefundDocDate { get; set; }
        /// <summary>
        /// The amount is a whole-number long, unlike the decimal MoneySum of KnownPayment, so it
        /// carries no fractional part.
        /// </summary>
        public long? RefundApplicationAmount { get; set; }
        public DateTime? RefundApplicationAppDate { get; set; }
        public string RefundApplicationAppNum { get; set; }
        public string RefundApplicationPaymentIdentificationDataTypeSystemIdentifier { get; set; }
        public string RefundApplicationPurpose { get; set; }
        public string RefundApplicationСashType { get; set; }
        public DateTime? RefundBasisDocDate { get; set; }
        public string RefundBasisDocKind { get; set; }
        public string RefundBasisDocNumber { get; set; }
        public string RefundPayeePayerBankAccountNumber { get; set; }
        public string RefundPayeePayerBankBik { get; set; }
        public string RefundPayeePayerBankCorrespondentBankAccount { get; set; }
        public string RefundPayeePayerBankName { get; set; }
        public string RefundPayeePayerBankPayeeAccount { get; set; }
        public string RefundPayeePayerIdentifier { get; set; }
        public string RefundPayeePayerKBK { get; set; }
        public string RefundPayeePayerName { get; set; }
        public string RefundPayeePayerOKTMO { get; set; }
        public string RefundPayerINN { get; set; }
        public string RefundPayerKPP { get; set; }
        public string RefundPayerName { get; set; }
        public string RefundPayerOGRN { get; set; }
        public string RefundPayerUBP { get; set; }
        public DateTime? SuccessfulSendDate { get; set; }
    }
}
