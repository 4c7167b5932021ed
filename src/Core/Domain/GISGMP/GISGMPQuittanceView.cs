/*
 * Read shape of a quittance row, found by SupplierBillID and PayerIdentifier and scoped by
 * Inspectorate_Id and PersonNumber.
 */
using System;

namespace IS.DaldeNia.Core.Data.Domain.GISGMP
{
    /// <summary>
    /// A row of vwGISGMPQuitance.
    /// </summary>
    public class GISGMPQuittanceView
    {
        public long Id { get; set; }
        public string SupplierBillID { get; set; }
        public string PayerIdentifier { get; set; }
        public DateTime? CreationDate { get; set; }
        public string BillStatus { get; set; }
        public long? Inspectorate_Id { get; set; }
        public long? PersonNumber { get; set; }
        /// <summary>
        /// This is a decimal, unlike GISGMPQuittance.Balance, which is a long in kopecks.
        /// </summary>
        public decimal? BalanceText { get; set; }
        public long? RefundAmount { get; set; }
    }
}
