/*
 * Read shape of a refund row: its RefundId, document date, owning inspectorate and person, and
 * ChangeStatus as text.
 */
using System;

namespace IS.DaldeNia.Core.Data.Domain.GISGMP
{
    /// <summary>
    /// A row of vwGISGMPRefund.
    /// </summary>
    public class GISGMPRefundView
    {
        public long Id { get; set; }
        public string RefundId { get; set; }
        public DateTime? RefundDocDate { get; set; }
        public long? Inspectorate_Id { get; set; }
        public long? Person_Id { get; set; }
        public string ChangeStatus { get; set; }
    }
}
