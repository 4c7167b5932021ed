/*
 * Reads charge rows from the vwGISGMPCharge view for paged grids, building SQL text with
 * positional {n} placeholders that the unit of work fills in. Each public method runs a count
 * query over a filtered query text and then a paged query from AbstractDAO.GetPaging over the same
 * filters, so the total and the page agree. The search and customSearch strings from the caller
 * are spliced into the SQL verbatim, so they must arrive as ready-made SQL fragments.
 * GetGISGMPChargeQuery and GetGISGMPChargesWithoutOperationQuery return finished strings that
 * callers run through ExecuteQueryWithoutBuildQuery. Failures are rethrown wrapped with
 * errorMassage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Payment;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPChargeViewWebDAO : GISGMPChargeViewDAO
    {
        public GISGMPChargeViewWebDAO(UnitOfWork context)
            : base(context)
        { }

        #region Утилиты

        /// <summary>
        /// View name used by the two query builders below; GetWithPaging writes the same name
        /// directly into its SQL.
        /// </summary>
        protected string viewName
        {
            get
            { return "vwGISGMPCharge"; }
        }
        /// <summary>
        /// Message for every exception this class wraps; the original error stays as
        /// InnerException.
        /// </summary>
        protected string errorMassage
        {
            get
            { return "Ошибка получения данных по начислению:"; }
        }
        #endregion

        /// <summary>
        /// Returns one page of charges billed in the date range and sets count to the row count and
        /// the sums of billed, used and refund amounts over the whole filtered set. start and limit
        /// go straight to GetPaging, and sort passes through unchanged.
        /// </summary>
        public List<GISGMPChargeView> GetWithPaging(
          DateTime startDate,
          DateTime endDate,
          long? inspectorateId,
          bool isNotSended,
          bool isNotPayed,
          int start,
          int limit,
          string sort,
          string search,
          string customSearch,
          List<long> selectedItemsId,
          out ITotalCounter count)
        {
            try
            {
                // Both bounds are normalised by DateHelper before they bind to {0} and {1} of the
                // BETWEEN on BillBillDate.
                startDate = DateHelper.StartOfDay(startDate);
                endDate = DateHelper.EndOfDay(endDate);
                string payedFilter = string.Empty;
                string query = string.Empty;
                // The not-paid filter keeps rows with no quittance status or with a status other
                // than the two listed texts; the explicit IS NULL is needed because <> against
                // NULL is not true in SQL.
                if (isNotPayed)
                {
                    payedFilter = " AND (QuittanceStatusText IS NULL OR (QuittanceStatusText <> 'Сквитировано' AND QuittanceStatusText <> 'Сквитировано с отсутствующим в системе платежом')) ";
                }
                // A non-empty selection marks matching rows through IsChecked, e.g. ids [5, 9]
                // give CASE WHEN Id IN (5,9); an empty or null list takes the constant-0 branch,
                // which also avoids an invalid IN ().
                if (selectedItemsId != null && selectedItemsId.Count > 0)
                {
                    string joinedSelectedItems = string.Join(",", selectedItemsId);
                    // isNotSended adds IsSended = 0, otherwise sent and unsent rows are both
                    // listed; {{2}} renders as {2}, so a null inspectorateId switches the
                    // inspectorate condition off.
                    if (isNotSended)
                    {
                        // search goes into the innermost WHERE, while customSearch is applied in
                        // the outer WHERE 1 = 1, where IsChecked already exists and can be
                        // filtered on.
                        query = $@"SELECT * FROM(SELECT *, CAST(CASE WHEN Id IN ({joinedSelectedItems})THEN 1 ELSE 0 END AS BIT ) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) AND IsSended = 0 {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}";
                    }
                    else
                    {
                        query = $@"SELECT * FROM(SELECT *, CAST(CASE WHEN Id IN ({joinedSelectedItems})THEN 1 ELSE 0 END AS BIT ) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}";
                    }
                }
                else if (isNotSended)
                {
                    query = $@"SELECT * FROM(SELECT *, CAST(0 AS BIT) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) AND IsSended = 0 {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}";
                }
                else
                {
                    query = $@"SELECT * FROM(SELECT *, CAST(0 AS BIT) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}";
                }
                // The totals query wraps the whole filtered text as a subquery, so count and sums
                // cover every matching row and not just the page; First() takes its single
                // aggregate row, and the arguments bind in the order {0}, {1}, {2}.
                count = _unitOfWork.ExecuteQuery<GISGMPChargeTotalCounter>($@"SELECT COUNT(*) as Count, CAST (SUM(BillTotalAmountMoney) AS decimal) as BillTotalAmountMoney, CAST (SUM(UsedAmountMoney) AS decimal) as UsedAmountMoney,
                                                                            CAST(SUM(RefundAmount) AS decimal ) as RefundAmount FROM ({query}) t"
                  , startDate, endDate, inspectorateId).First();
                // The same text is paged by GetPaging and bound again with the same three
                // arguments.
                return _unitOfWork.ExecuteQuery<GISGMPChargeView>(AbstractDAO<GISGMPChargeView>.GetPaging(query,
                  start, limit, sort), startDate, endDate, inspectorateId).ToList();
            }
            catch (Exception ex)
            { throw new Exception(errorMassage, ex); }
        }

        /// <summary>
        /// Returns one page of a person's charges for sending quittances; endDate defaults to now,
        /// and page is 1-based, so page 3 with limit 20 gives offset 40.
        /// </summary>
        public List<GISGMPChargeView> GetWithPagingAllGISGMPChargeForSendQuittance(long personNumber,
            DateTime startDate,
            DateTime? endDate,
            string uniquePaymentEdentifier,
            bool IsDisplayOnlyUnacknowledgeChargesByPayment,
            int limit,
            int page,
            string sort, string search, out ITotalCounter count)
        {
            try
            {
                startDate = IS.DaldeNia.Platform.Common.DateHelper.StartOfDay(startDate);
                endDate = IS.DaldeNia.Platform.Common.DateHelper.EndOfDay(endDate ?? DateTime.Now);

                // The count variant yields one COUNT(Id) value, and Single() requires exactly one
                // row; a zero count skips the page query and returns an empty list.
                count = new TotalCounterBase() { Count = _unitOfWork.ExecuteQueryWithoutBuildQuery<int>(GetGISGMPChargeQuery(personNumber, startDate, endDate.Value, uniquePaymentEdentifier, IsDisplayOnlyUnacknowledgeChargesByPayment, search, true)).Single() };
                if (count.Count > 0)
                    return _unitOfWork.ExecuteQueryWithoutBuildQuery<GISGMPChargeView>(AbstractDAO<GISGMPChargeView>.GetPaging(GetGISGMPChargeQuery(personNumber, startDate, endDate.Value, uniquePaymentEdentifier, IsDisplayOnlyUnacknowledgeChargesByPayment, search), (page - 1) * limit, limit, sort)).ToList();
                else
                    return new List<GISGMPChargeView>();
            }
            catch (Exception ex)
            {
                throw new Exception(errorMassage, ex);
            }
        }

        /// <summary>
        /// Builds the SELECT over viewName for one person and date range, optionally limited to
        /// unacknowledged charges of one payment identifier; isCount switches the column list to
        /// COUNT(Id).
        /// </summary>
        protected string GetGISGMPChargeQuery(long personNumber,
            DateTime startDate,
            DateTime endDate,
            string uniquePaymentEdentifier,
            bool IsDisplayOnlyUnacknowledgeChargesByPayment, string search, bool isCount = false)
        {
            object[] paramsValue;
            string strIsDisplayOnlyUnacknowledgeChargesByPayment = string.Empty;
            // The array has to match the placeholders: {3} and {4} appear only in this branch, so
            // it carries five values and the other branch three.
            if (IsDisplayOnlyUnacknowledgeChargesByPayment)
            {
                paramsValue = new object[]
                {
                    personNumber,
                    startDate,
                    endDate,
                    uniquePaymentEdentifier,
                    "Не сквитировано",
                };
                // Keeps charges with the given system identifier whose new quittance status is
                // empty or equals the value bound to {4}, or which are annulled.
                strIsDisplayOnlyUnacknowledgeChargesByPayment = "AND PaymentTypePaymentIdentificationDataTypeSystemIdentifier = {3} AND (QuittanceStatusTextNew = '' OR QuittanceStatusTextNew = {4} OR Annulment = 1)";
            }
            else
            {
                paramsValue = new object[]
                {
                    personNumber,
                    startDate,
                    endDate
                    
                };
            }
            
            string queryString = @"SELECT #colomn# FROM " + viewName + " " + @"WHERE PersonNumber = {0} AND BillBillDate BETWEEN {1} AND {2} " + strIsDisplayOnlyUnacknowledgeChargesByPayment + @" #search#";

            queryString = queryString.Replace("#colomn#", isCount ? "COUNT(Id)" : "*");
            // search replaces #search# verbatim; a null search removes the token, because
            // String.Replace treats a null new value as empty.
            queryString = queryString.Replace("#search#", search);

            // BuildQueryString receives the parameter values here, and callers pass its result to
            // ExecuteQueryWithoutBuildQuery with no further arguments.
            return _unitOfWork.BuildQueryString(queryString, paramsValue);
        }

        /// <summary>
        /// Pages charges that have no linked operation, with the same count-then-page pattern and
        /// 1-based page numbers as the quittance variant above.
        /// </summary>
        public List<GISGMPChargeView> GetChargesWithoutOperation(int limit,
            int page,
            string sort, string search, out ITotalCounter count)
        {
            try
            {
                count = new TotalCounterBase() { Count = _unitOfWork.ExecuteQueryWithoutBuildQuery<int>(GetGISGMPChargesWithoutOperationQuery(search, true)).Single() };
                if (count.Count > 0)
                    return _unitOfWork.ExecuteQueryWithoutBuildQuery<GISGMPChargeView>(AbstractDAO<GISGMPChargeView>.GetPaging(GetGISGMPChargesWithoutOperationQuery(search), (page - 1) * limit, limit, sort)).ToList();
                else
                    return new List<GISGMPChargeView>();
            }
            catch (Exception ex)
            {
                throw new Exception(errorMassage, ex);
            }
        }

        protected string GetGISGMPChargesWithoutOperationQuery(string search, bool isCount = false)
        {
            // The text has no placeholders, so the parameter array is empty.
            object[] paramsValue = { };

            // An Operation_Id of NULL or of 0 both count as having no operation.
            string queryString = @"SELECT #colomn# FROM " + viewName + " " + @"WHERE (Operation_Id IS NULL OR Operation_Id = 0) #search#";

            queryString = queryString.Replace("#colomn#", isCount ? "COUNT(Id)" : "*");
            queryString = queryString.Replace("#search#", search);

            return _unitOfWork.BuildQueryString(queryString, paramsValue);
        }
    }
}
