/*
 * Carries one row of the vwGISGMPSentCharge view: a charge's bill identifier, its change status
 * and its successful send date.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A row of vwGISGMPSentCharge.
    /// </summary>
    public class GISGMPSentChargeView
    {
        public long Id { get; set; }
        public string BillSupplierBillID { get; set; }
        public string ChangeStatus { get; set; }
        public DateTime? SuccessfulSendDate { get; set; }
    }
}
