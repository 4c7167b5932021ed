/*
 * Read shape of a charge row. It carries amounts both as raw longs (BillTotalAmount, UsedAmount)
 * and as decimal money (BillTotalAmountMoney, UsedAmountMoney), and the quittance state both as a
 * number and as text.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of vwGISGMPCharge.
    /// </summary>
    public class GISGMPChargeView
    {
        public long Id { get; set; }
        public string BillSupplierBillID { get; set; }
        public string UnifiedPayerIdentifier { get; set; }
        public string PguId { get; set; }
        public DateTime? BillBillDate { get; set; }
        public long? BillTotalAmount { get; set; }
        public bool IsSended { get; set; }
        public string ChangeStatus { get; set; }
        public long? Person_Id { get; set; }
        public long? PersonNumber { get; set; }
        public long? Inspectorate_Id { get; set; }
        public int? QuittanceStatus { get; set; }
        /// <summary>
        /// GISGMPHelper.IsNotQuittanceCharge compares this with two exact strings, so any change in
        /// wording changes its answer.
        /// </summary>
        public string QuittanceStatusText { get; set; }
        public decimal? BillTotalAmountMoney { get; set; }
        public decimal? UsedAmountMoney { get; set; }
        public bool? IsChecked { get; set; }
        public long? Operation_Id { get; set; }
        public string SrvCode { get; set; }
        public long? UsedAmount { get; set; }
        public string QuittanceStatusTextNew { get; set; }
        public bool? Annulment { get; set; }
    }
}
