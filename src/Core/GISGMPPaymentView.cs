/*
 * Read shape of a payment row used in lists and checks. It carries the payer and UIN, the owning
 * inspectorate and person, and the quittance and document flags.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of vwGISGMPPayment.
    /// </summary>
    public class GISGMPPaymentView
    {
        public long Id { get; set; }
        public string PaymentTypePayerIdentifier { get; set; }
        public string PaymentTypeSupplierBillID { get; set; }
        public long? Person_Id { get; set; }
        public long? PersonNumber { get; set; }
        public string PaymentTypePaymentIdentificationDataTypeSystemIdentifier { get; set; }
        public DateTime? PaymentTypePaymentDate { get; set; }
        public decimal? PaymentTypeAmountText { get; set; }
        /// <summary>
        /// GISGMPHelper.IsNotQuittancePayment accepts only 2 or null here, and also requires
        /// IsWaitingForSmevAnswer not to be true, with null counting as not waiting. So status 2
        /// with null gives true, and status 1 gives false.
        /// </summary>
        public int? QuittanceBillStatus { get; set; }
        public bool? IsWaitingForSmevAnswer { get; set; }
        public bool? IsExistPaymentDocument { get; set; }
        public bool? IsChecked { get; set; }
        public string OKATO { get; set; }
        public long? Inspectorate_Id { get; set; }
        public long? PaymentDocumentSet_Id { get; set; }
    }
}
