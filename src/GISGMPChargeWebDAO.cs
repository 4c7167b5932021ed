/*
 * Adds charge-table operations for web screens: a guarded delete, Id lists for select-all, and
 * paged listings from vwGISGMPCharge per person and per violation. Filters are SQL text with {n}
 * placeholders bound in argument order by the unit of work, and search and customSearch are
 * appended verbatim, so they must be SQL fragments. GetIdSelectItem repeats the filter text of the
 * charge-view GetWithPaging, wrapped to return only Id. Only the per-person listing wraps errors
 * with errorMassage; the other query methods let exceptions pass as thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.DAL.Common;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.DAL.Payment;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.DAL.Exam;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPChargeWebDAO : GISGMPChargeDAO
    {
        public GISGMPChargeWebDAO(UnitOfWorkBase context)
            : base(context)
        { }

        #region Утилиты

        /// <summary>
        /// Prefix for errors wrapped by GetWithPagingForCurrentPerson; the cause is kept as
        /// InnerException.
        /// </summary>
        protected string errorMassage
        {
            get
            {
                return "Ошибка получения данных по начислению:";
            }
        }
        #endregion

        /// <summary>
        /// Deletes a charge only if it is in no package, has ChangeStatus "1" and has not been
        /// sent; every other case throws. After the delete, exam records tied to the charge's
        /// BillSupplierBillID are updated through ExamineeExamDAO.
        /// </summary>
        public override void DeleteAndCommit(long id)
        {
            var curGISGMPCharge = GetById(id);

            // A non-empty PackageId blocks deletion outright, before the status is checked.
            if (!string.IsNullOrEmpty(curGISGMPCharge.PackageId))
            {
                throw new Exception("Запрещено удалять начисления со статусом \"В обработке\".");
            }

            if (curGISGMPCharge.ChangeStatus != null && curGISGMPCharge.ChangeStatus == "1" && !curGISGMPCharge.IsSended)
            {
                // The exam update runs only after base.DeleteAndCommit returns, and it uses the
                // bill ID read before the deletion.
                base.DeleteAndCommit(id);
                var curExamineeDAO = new ExamineeExamDAO(_unitOfWork);
                curExamineeDAO.UpdateGISGMPCharges(curGISGMPCharge.BillSupplierBillID);
            }
            else
            {
                throw new Exception("Разрешено удалять только неотправленные начисления!");
            }
        }

        /// <summary>
        /// Returns the Ids of all charges that match the grid filters, without paging; IsChecked is
        /// still computed so that customSearch may filter on it.
        /// </summary>
        public List<long> GetIdSelectItem(DateTime startDate, DateTime endDate, long? inspectorateId, bool isNotSended, bool isNotPayed, List<long> selectedItemsId, string search, string customSearch)
        {
             startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);
                string payedFilter = string.Empty;
                 string query = string.Empty; 
                 // Same not-paid rule as the grid: a null status, or neither of the two quittanced
                 // status texts.
                 if (isNotPayed)
                 {
                     payedFilter = " AND (QuittanceStatusText IS NULL OR (QuittanceStatusText <> 'Сквитировано' AND QuittanceStatusText <> 'Сквитировано с отсутствующим в системе платежом')) ";
                 }
            // An empty or null selection uses a constant IsChecked of 0, which avoids an empty IN
            // list.
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                string joinedSelectedItems = String.Join(",", selectedItemsId);
                if (isNotSended)
                {
                     query = $@"SELECT Id FROM (
                                SELECT * FROM(SELECT *, CAST(CASE WHEN Id IN ({joinedSelectedItems})THEN 1 ELSE 0 END AS BIT ) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) AND IsSended = 0 {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}) t";
                }
                else
                {
                     query = $@"SELECT Id FROM (
                                SELECT * FROM(SELECT *, CAST(CASE WHEN Id IN ({joinedSelectedItems})THEN 1 ELSE 0 END AS BIT ) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}) t";
                }
            }
            else if (isNotSended)
            { 
                query = $@"SELECT Id FROM (
                                SELECT * FROM(SELECT *, CAST(0 AS BIT) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) AND IsSended = 0 {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}) t";
            }
            else
            {
                query = $@"SELECT Id FROM (
                                SELECT * FROM(SELECT *, CAST(0 AS BIT) AS IsChecked FROM(SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {{0}} AND {{1}} AND ({{2}} IS NULL OR Inspectorate_Id = {{2}}) {payedFilter}{search}) t) t WHERE 1 = 1 {customSearch}) t";
            }

            // Arguments bind to {0}, {1}, {2}; a null inspectorateId turns the inspectorate
            // condition off.
            return _unitOfWork.ExecuteQuery<long>(query,
            startDate, endDate, inspectorateId).ToList();

        }

        /// <summary>
        /// Функция по получению всех начислений в определенный период для указанного Person (для лица).
        /// </summary>
        /// <param name="start"></param>
        /// <param name="limit"></param>
        /// <param name="sort"></param>
        /// <param name="search"></param>
        /// <param name="customSearch"></param>
        /// <param name="personNumber"></param>
        /// <param name="selectedItemsId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<GISGMPChargeView> GetWithPagingForCurrentPerson(int start, 
            int limit,
            string sort,
            string search,
            string customSearch,
            long personNumber,
            List<long> selectedItemsId,
            DateTime? startDate,
            DateTime? endDate,
            out ITotalCounter count)
        {
            try
            {
                // Missing bounds default to 1970-01-01 and to now, so a call with both null covers
                // all of the person's charges up to today.
                startDate = DateHelper.StartOfDay(startDate ?? new DateTime(1970, 1, 1));
                endDate = DateHelper.EndOfDay(endDate ?? DateTime.Now);

                // search is appended right after {2} with no space, so it must begin with its own
                // whitespace and keyword, e.g. " AND ..."; blank values are skipped.
                string query  = "SELECT * FROM vwGISGMPCharge WHERE  PersonNumber = {0} AND BillBillDate BETWEEN {1} AND {2}";
                if(!string.IsNullOrWhiteSpace(search))
                query += search;

                if (selectedItemsId != null && selectedItemsId.Count > 0)
                {
                    // Here IsChecked comes first in the column list; customSearch again goes into
                    // the outer WHERE 1 = 1.
                    query = $@"SELECT * FROM(SELECT CAST(CASE WHEN Id IN ({string.Join(",", selectedItemsId)})THEN 1 ELSE 0 END AS BIT ) AS IsChecked , * FROM({query}) t) t WHERE 1 = 1 {customSearch}";
                }
                else
                {
                    query = $@"SELECT * FROM(SELECT CAST(0 AS BIT) AS IsChecked , * FROM({query}) t) t WHERE 1 = 1 {customSearch}";
                }
                
                // Totals cover the full filtered set, with personNumber, startDate and endDate
                // bound to {0}, {1}, {2}; these sums are not cast to decimal.
                count = _unitOfWork.ExecuteQuery<GISGMPChargeTotalCounter>($@"SELECT COUNT(*) as Count, SUM(BillTotalAmountMoney) as BillTotalAmountMoney ,SUM(UsedAmountMoney) as  UsedAmountMoney ,
SUM(RefundAmount) as  RefundAmount  FROM ({query}) t",
              personNumber, startDate, endDate).First();

                // Pages the same text and binds the same arguments.
                return _unitOfWork.ExecuteQuery<GISGMPChargeView>(AbstractDAO<GISGMPCharge>.GetPaging(query,
                  start, limit, sort), personNumber, startDate, endDate).ToList();
            }
            catch (Exception ex)
            { throw new Exception(errorMassage, ex); }
        }

        /// <summary>
        /// Функция по получению всех Id  для выделения начислениц в определенный период для указанного Person (для лица).
        /// </summary>
        /// <param name="selectedItemsId"></param>
        /// <param name="personNumber"></param>
        /// <param name="search"></param>
        /// <param name="customSearch"></param>
        /// <param name="typeSelect"></param>
        /// <returns></returns>
        public List<long> GetIdSelectItemForCurrentPerson(List<long> selectedItemsId, long personNumber, string search, string customSearch, string typeSelect)
        {
            // No date range applies here; typeSelect "selectOnlyNotPayed" adds UsedAmount = 0 and
            // a status other than 'Сквитировано', and any other value, null included, lists all of
            // the person's charges.
            string query = string.Empty;
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                string joinedSelectedItems = String.Join(",", selectedItemsId);
                if (typeSelect == "selectOnlyNotPayed")
                {
                    query = $@"SELECT Id FROM (
                                SELECT * FROM(
                                    SELECT CAST(CASE WHEN Id IN ({joinedSelectedItems})THEN 1 ELSE 0 END AS BIT ) AS IsChecked, * FROM(SELECT * FROM vwGISGMPCharge WHERE PersonNumber = {{0}} AND UsedAmount = 0 AND (QuittanceStatusText IS NULL OR QuittanceStatusText !='Сквитировано'){search}) t) t WHERE 1 = 1 {customSearch} ) t";
                }
                else
                {
                    query = $@"SELECT Id FROM (
                                SELECT * FROM(
                                    SELECT CAST(CASE WHEN Id IN ({joinedSelectedItems})THEN 1 ELSE 0 END AS BIT ) AS IsChecked, * FROM(SELECT * FROM vwGISGMPCharge WHERE PersonNumber = {{0}} {search}) t) t WHERE 1 = 1 {customSearch} ) t";
                }
            }
            else
            {
                if (typeSelect == "selectOnlyNotPayed")
                {
                    query = $@"SELECT Id FROM (SELECT * FROM(SELECT CAST(0 AS BIT) AS IsChecked, * FROM(SELECT * FROM vwGISGMPCharge WHERE PersonNumber = {{0}} AND UsedAmount = 0 AND (QuittanceStatusText IS NULL OR QuittanceStatusText !='Сквитировано') {search}) t) t WHERE 1 = 1 {customSearch} ) t";
                }
                else
                {
                    query = $@"SELECT Id FROM (SELECT * FROM(SELECT CAST(0 AS BIT) AS IsChecked, * FROM(SELECT * FROM vwGISGMPCharge WHERE PersonNumber = {{0}} {search}) t) t WHERE 1 = 1 {customSearch} ) t";
                }
            }
            // Only {0} is used, bound to personNumber.
            return _unitOfWork.ExecuteQuery<long>(query, personNumber).ToList();
        }

        public List<GISGMPChargeView> GetWithPagingForAdministrativeViolation(DateTime startDate,
            DateTime endDate,
            long personId,
            bool isNotSended,
            bool isNotPayed,
            int start,
            int limit,
            string sort,
            string search,
            out int count)
        {
            // Pages a person's charges that have no operation (Operation_Id null or 0) and returns
            // the total as a plain int; no exception is wrapped.
            startDate = DateHelper.StartOfDay(startDate);
            endDate = DateHelper.EndOfDay(endDate);
                string payedFilter = string.Empty;
                string query = string.Empty;
            // Not-paid here means UsedAmount = 0 and a QuittanceStatus other than 0, where ISNULL
            // maps a missing status to 2, so such rows pass.
            if (isNotPayed)
                payedFilter = " AND (UsedAmount = 0 AND ISNULL(QuittanceStatus, 2) <> 0) ";

            // isNotSended adds IsSended = 0; search follows payedFilter directly, so it needs its
            // own leading space.
            if (isNotSended)
                    query = "SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {0} AND {1} AND ({2} IS NULL OR Person_Id = {2}) AND ISNULL(Operation_Id, 0) = 0 AND IsSended = 0"
                        + payedFilter + search;
            else
                    query = "SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {0} AND {1} AND ({2} IS NULL OR Person_Id = {2}) AND ISNULL(Operation_Id, 0) = 0"
                        + payedFilter + search;

            // COUNT(*) over the filtered text as a subquery gives the total before paging;
            // personId binds to {2} and is compared with Person_Id.
            count = _unitOfWork.ExecuteQuery<int>(
                 string.Concat("SELECT COUNT(*) FROM (", query, ") t"),
                 startDate, endDate, personId).First();
            return _unitOfWork.ExecuteQuery<GISGMPChargeView>(AbstractDAO<GISGMPCharge>.GetPaging(query,
                start, limit, sort), startDate, endDate, personId).ToList();
        }
    }
}
