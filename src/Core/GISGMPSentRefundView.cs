/*
 * Carries one row of the vwGISGMPSentRefund view, linking a sent refund to its person and
 * successful send date.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of vwGISGMPSentRefund.
    /// </summary>
    public class GISGMPSentRefundView
    {
        public long Id { get; set; }
        public string RefundId { get; set; }
        public long? Person_Id { get; set; }
        public DateTime? SuccessfulSendDate { get; set; }
    }
}
