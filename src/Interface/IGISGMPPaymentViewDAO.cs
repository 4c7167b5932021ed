/*
 * Contract for a payment summary report whose period bounds are both nullable.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP.Interface
{
    public interface IGISGMPPaymentViewDAO
    {
        List<GISGMPObjectSummaryReportView> GISGMPPaymentSummaryReport(DateTime? beginDate, DateTime? endDate);

    }
}
