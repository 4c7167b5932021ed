/*
 * Compact payment row. It gives the amount both as a raw long and as a decimal, together with its
 * date, UIN and narrative, plus the MoneySum and Residue of its payment document.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A payment with its payment document's sums.
    /// </summary>
    public class GISGMPPaymentShortView
    {
        public long Id { get; set; }
        public bool? IsExistPaymentDocument { get; set; }
        public bool? IsChecked { get; set; }
        public long? PaymentTypeAmount { get; set; }
        public decimal? PaymentTypeAmountText { get; set; }
        public DateTime? PaymentTypePaymentDate { get; set; }
        public string PaymentTypeSupplierBillID { get; set; }
        public string PaymentTypeNarrative { get; set; }
        public decimal? MoneySum { get; set; }
        public decimal? Residue { get; set; }
    }
}
