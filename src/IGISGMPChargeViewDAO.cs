/*
 * Declares charge-view queries: a list by date range, optional inspectorate, sent and paid flags
 * and optional number, a list by operation, and a summary report for a period.
 */
using System;
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.GISGMP
{
    public interface IGISGMPChargeViewDAO
    {
        List<GISGMPChargeView> GetAll(DateTime startDate, DateTime endDate, long? Inspectorate_Id, bool isNotSended, bool isNotPayed, string number = null);
        List<GISGMPChargeView> GetAllByOperationId(long operationId, bool isNotSended, bool isNotPayed);

        List<GISGMPObjectSummaryReportView> GISGMPChargeSummaryReport(DateTime beginDate,
            DateTime endDate);
    }
}
