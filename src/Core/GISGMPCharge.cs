/*
 * Charge entity carrying the whole record: the UIN and its versions, and the sending state
 * (ChangeStatus, IsSended, package). It also holds links to person, operation, inspectorate and
 * inspector, the payer identifiers, the supplier's organisation and bank details, the budget
 * indexes, and the quittance state. Money is marked NotMapped, so it has no column of its own and
 * is derived from BillTotalAmount on every read.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A charge (начисление) sent to GIS GMP.
    /// </summary>
    public class GISGMPCharge
    {
        public long Id { get; set; }
        /// <summary>
        /// The UIN. The example's payment refers back to this charge by copying it into
        /// PaymentTypeSupplierBillID.
        /// </summary>
        public string BillSupplierBillID { get; set; }
        public string ChangeStatus { get; set; }
        public DateTime? ChangeDate { get; set; }
        public bool IsSended { get; set; }
        public string PackageId { get; set; }
        public DateTime? PackageDate { get; set; }
        /// <summary>
        /// Person_Id holds the key, and Person is the navigation to the same person.
        /// </summary>
        public long? Person_Id { get; set; }
        public Person Person { get; set; }
        public string PguId { get; set; }
        public long? Operation_Id { get; set; }
        public DateTime? BillBillDate { get; set; }
        public string BillBillFor { get; set; }
        /// <summary>
        /// Kopecks; Money reads and writes this value.
        /// </summary>
        public long? BillTotalAmount { get; set; }
        public string BillVersion { get; set; }
        public string BillMainSupplierBillID { get; set; }
        public string BillURL { get; set; }
        public DateTime? BillValidUntil { get; set; }
        /// <summary>
        /// The amount in roubles: BillTotalAmount holds it in kopecks.
        /// </summary>
        [NotMapped]
        public decimal? Money
        {
            // Null stays null; otherwise kopecks become roubles, so 85000 gives 850.00.
            get { return BillTotalAmount / 100m; }
            // Multiplies by 100 and casts, which drops any fraction of a kopeck toward zero:
            // 850.555 becomes 85055. Null stays null, and a value beyond the long range throws
            // OverflowException.
            set { BillTotalAmount = (long?)(value * 100); }
        }
        public int? MultiplierSize { get; set; }
        public long? Inspectorate_Id { get; set; }
        public long? Inspector_Id { get; set; }
        public bool? IsAutoRpgu { get; set; }
        public bool? IsFromPgu { get; set; }
        /// <summary>
        /// The example prints it after creation and copies it into the payment's
        /// PaymentTypePayerIdentifier.
        /// </summary>
        public string UnifiedPayerIdentifier { get; set; }
        public string AltPayerIdentifier { get; set; }
        public string ApplicationID { get; set; }
        public string TreasureBranch { get; set; }
        public string BudgetIndexStatus { get; set; }
        public string BudgetIndexPaymentType { get; set; }
        public string BudgetIndexPurpose { get; set; }
        public string BudgetIndexTaxPeriod { get; set; }
        public string BudgetIndexTaxDocDate { get; set; }
        public string BudgetIndexTaxDocNumber { get; set; }
        public string BillSupplierOrgInfoName { get; set; }
        public string BillSupplierOrgInfoINN { get; set; }
        public string BillSupplierOrgInfoKPP { get; set; }
        public string BillSupplierOrgInfoOGRN { get; set; }
        public string BillSupplierOrgInfoAccountAccount { get; set; }
        public string BillSupplierOrgInfoAccountSubAccount { get; set; }
        public string BillSupplierOrgInfoAccountBankBIK { get; set; }
        public string BillSupplierOrgInfoAccountBankName { get; set; }
        public string BillSupplierOrgInfoAccountBankSWIFT { get; set; }
        public string BillSupplierOrgInfoAccountBankCorrespondentBankAccount { get; set; }
        public DateTime? DiscountDate { get; set; }
        public decimal? DiscountSize { get; set; }
        public decimal? DutyResidueSum { get; set; }
        public string FOName { get; set; }
        public string ErrorText { get; set; }
        public string LSvFO { get; set; }
        public string LSvUFK { get; set; }
        public string TOFK { get; set; }
        public int? QuittanceStatus { get; set; }
        public string StatusProcessingQuittance { get; set; }
        public string KBK { get; set; }
        public string OKATO { get; set; }
        public string PayerName { get; set; }
        public string SrvCode { get; set; }
    }
}
