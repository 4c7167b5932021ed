/*
 * Reads payment rows from the vwGISGMPPayment view by running raw SQL through the unit of work. It
 * serves lookups by id, system identifier or person, paged grids, id lists for selection, and a
 * summary report function. The paged methods build one SQL string in layers: a dated base select,
 * then optional OKATO, person or payer-identifier filters and the caller's search fragment, then a
 * wrapper that adds IsChecked (and, in several methods, IsExistPaymentDocument), then
 * customSearch. That same string feeds a COUNT query (sometimes with a SUM) and a GetPaging query,
 * so the totals and the page come from identical filters. The GetIdSelect methods rebuild the same
 * filters and return only Id values, without paging.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.GISGMP.Interface;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.DAL.GISGMP
{
    /// <summary>
    /// Получение данных по платежу из view
    /// </summary>
    public class GISGMPPaymentViewDAO : AbstractDAO<GISGMPPaymentView>, IGISGMPPaymentViewDAO
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public GISGMPPaymentViewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// Prefix for the exception thrown by the two try/catch paging methods; the failing
        /// exception is kept as InnerException, so the cause stays reachable.
        /// </summary>
        protected string errorMassage { get { return "Ошибка получения данных по платежу:"; } }

        public override GISGMPPaymentView GetById(long id)
        {
            // Single throws when the view has no row with this Id or has more than one;
            // GetBySystemIdentifier returns null on no match instead.
            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment WHERE Id = {0}", id).Single();
        }

        /// <summary>
        /// Получения данных постранично отсортированных по физ. лицу
        /// </summary>
        /// <param name="start">Начиная с какого значения</param>
        /// <param name="limit">Размер страницы</param>
        /// <param name="sort">ПОле сортировки</param>
        /// <param name="search">Поиск</param>
        /// <param name="personNumber">Id физ. лица</param>
        /// <param name="startDate">Начальная дата периода</param>
        /// <param name="endDate">Конечная дата периода</param>
        /// <param name="count">Всего записей</param>
        public List<GISGMPPaymentView> GetWithPagingForCurrentPerson(int start, int limit, string sort, string search,
            long personNumber, DateTime? startDate, DateTime? endDate, out ITotalCounter count)
        {
            // Any failure while building or running either query is rethrown as a plain Exception
            // carrying errorMassage, with the original as InnerException; count is not assigned in
            // that case.
            try
            {
                // A null start date falls back to 1 January 1970 and a null end date to the
                // current moment, so a call with both null covers every payment up to now. Both
                // values then pass through StartOfDay/EndOfDay before being bound to the BETWEEN
                // placeholders.
                startDate = (startDate ?? new DateTime(1970, 1, 1)).StartOfDay();
                endDate = (endDate ?? DateTime.Now).EndOfDay();

                // Placeholders {0}, {1} and {2} take personNumber, startDate and endDate; both
                // queries below pass these three arguments in that same order.
                string query = @"SELECT * 
                            FROM vwGISGMPPayment WHERE PersonNumber = {0} AND PaymentTypePaymentDate BETWEEN {1} AND {2}";

                // search is appended directly after the date condition, so it has to be a fragment
                // that starts with AND; a null or blank search adds nothing.
                if (!string.IsNullOrWhiteSpace(search))
                {
                    query += search;
                }

                // The aggregate runs over the whole filtered query, not over one page: Count is
                // the number of matching rows and PaymentTypeAmountText is their summed amount,
                // read from the single result row.
                count = _unitOfWork.ExecuteQuery<GISGMPPaymentTotalCounter>(@"SELECT COUNT(*) as Count, SUM(PaymentTypeAmountText) as PaymentTypeAmountText 
                                FROM (" + query + ") t", personNumber, startDate, endDate).First();

                // GetPaging, from the base class, receives the same query string together with
                // start, limit and sort, so the page and the count above share identical filters.
                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(GetPaging(query, start, limit, sort), personNumber, startDate, endDate).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(errorMassage, ex);
            }
        }

        /// <summary>
        /// Получение данных постранично отсортированные по всем плптежам
        /// </summary>
        /// <param name="start">Начиная с какого значения</param>
        /// <param name="limit">Размер страницы</param>
        /// <param name="sort">ПОле сортировки</param>
        /// <param name="search">Поиск</param>
        /// <param name="customSearch">Поиск выбранных записей</param>
        /// <param name="selectedGISGMPPaymentsId">Список Id выбраных платежей</param>
        /// <param name="startDate">Начальная дата периода</param>
        /// <param name="endDate">Конченая дата периода</param>
        /// <param name="count">Всего записей</param>
        public List<GISGMPPaymentView> GetWithPagingAllGISGMPPaymentForSendQuittance(int start, int limit, string sort, string search, string customSearch,
          List<long> selectedGISGMPPaymentsId, DateTime startDate, DateTime? endDate, out int count)
        {
            try
            {
                // Here startDate is required and only endDate defaults to now; both are normalised
                // before being bound to {0} and {1}.
                startDate = startDate.StartOfDay();
                endDate = (endDate ?? DateTime.Now).EndOfDay();

                string query = @"SELECT * 
                            FROM vwGISGMPPayment WHERE PaymentTypePaymentDate BETWEEN {0} AND {1}";

                if (!string.IsNullOrWhiteSpace(search))
                {
                    query += search;
                }

                // With no selection, IsChecked is the constant 0. This case needs its own branch
                // because joining an empty list would produce "IN ()", which is not valid SQL.
                // "WHERE 1 = 1" lets customSearch be empty or start with AND.
                if (selectedGISGMPPaymentsId == null || selectedGISGMPPaymentsId.Count == 0)
                {
                    query = "SELECT * FROM(SELECT CAST(0 AS BIT) AS IsChecked , * FROM(" + query + ") t) t WHERE 1 = 1 " + customSearch;
                }
                else
                {
                    // For example, ids [5, 9] join to "5,9", giving "CASE WHEN Id IN (5,9) THEN 1
                    // ELSE 0 END", so only those two rows get IsChecked = 1. Because IsChecked is
                    // computed in the inner select, customSearch can filter on it.
                    var selectedItemsString = string.Join(",", selectedGISGMPPaymentsId);
                    query = "SELECT * FROM(SELECT CAST(CASE WHEN Id IN (" + selectedItemsString + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked , * FROM(" + query + ") t) t WHERE 1 = 1 " + customSearch;
                }
                if (!string.IsNullOrWhiteSpace(search))
                {
                    query += search;
                }

                // Only the row count is returned here, with no amount sum; the dates are bound to
                // the same {0} and {1} as in the page query.
                count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t", startDate, endDate).First();

                return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(GetPaging(query, start, limit, sort), startDate, endDate).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(errorMassage, ex);
            }
        }

        /// <summary>
        /// Получения данных постранично отсортированных 
        /// </summary>
        /// <param name="startDate">Начальная дата периода</param>
        /// <param name="endDate">Конечная дата периода</param>
        /// <param name="listOKTMO">Список ОКТМО</param>
        /// <param name="start">Начиная с какого значения</param>
        /// <param name="limit">Размер страницы</param>
        /// <param name="sort">ПОле сортировки</param>
        /// <param name="search">Поиск</param>
        /// <param name="selectedItemId">Выбранные записи</param>
        /// <param name="customSearch">Поиск выбранных записей</param>
        /// <param name="count">Общее количество записей</param>
        public List<GISGMPPaymentView> GetWithPaging(DateTime startDate, DateTime endDate, List<OKATO> listOKTMO,
            int start, int limit, string sort, string search, List<long> selectedItemId, string customSearch, out ITotalCounter count)
        {
            // The helper returns SQL with the dates already bound, which is why both ExecuteQuery
            // calls below pass no arguments.
            var query = GetWithPagingQuery(startDate, endDate, listOKTMO, search, selectedItemId, customSearch);

            // Count and the summed PaymentTypeAmountText are computed over every row that survives
            // the OKATO, search and customSearch filters, not just the requested page.
            count = _unitOfWork.ExecuteQuery<GISGMPPaymentTotalCounter>("SELECT COUNT(*) as Count,SUM(PaymentTypeAmountText) as PaymentTypeAmountText"
                + " FROM (" + query + ") t").First();

            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(GetPaging(query, start, limit, sort)).ToList();
        }

        /// <summary>
        /// Получения запроса данных постранично отсортированных 
        /// </summary>
        /// <param name="startDate">Начальная дата периода</param>
        /// <param name="endDate">Конечная дата периода</param>
        /// <param name="listOKTMO">Список ОКТМО</param>
        /// <param name="search">Поиск</param>
        ///  <param name="selectedItemId">Выбранные записи</param>
        /// <param name="customSearch">Поиск выбранных записей</param>
        protected string GetWithPagingQuery(DateTime startDate, DateTime endDate, List<OKATO> listOKTMO, string search, List<long> selectedItemId, string customSearch)
        {
            // The dates are normalised before BuildQueryString binds them, so the text it returns
            // already contains the final period bounds.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // The LEFT JOIN keeps every payment in the period. IsExistPaymentDocument is 1 when
            // some vwAllPayment row has a GISGMPPaymentId equal to the payment's system
            // identifier, and 0 otherwise. The trailing space lets the OKATO fragment be appended
            // directly.
            string query = @"SELECT CAST(CASE WHEN pd.Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument, vwpg.* FROM vwGISGMPPayment vwpg LEFT JOIN vwAllPayment pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId WHERE PaymentTypePaymentDate BETWEEN {0} AND {1} ";
            // The "vwpg." prefix qualifies the OKATO column by the view's alias in this joined
            // query; an empty or null list adds no condition.
            query += GetOKTMOFilter(listOKTMO, "vwpg.");

            if (!string.IsNullOrWhiteSpace(search))
            {
                // Unlike the other methods, search is applied in an outer wrapper as "WHERE 1 = 1
                // " + search. That lets it see the computed IsExistPaymentDocument column and name
                // columns without an alias, but it must still start with AND.
                query = "SELECT * FROM(" + query + ") t1 WHERE 1 = 1 " + search;
            }

            // An empty or null selection gets a constant IsChecked of 0, avoiding an empty IN
            // list. customSearch is appended after "WHERE 1 = 1" in the outermost layer, so it can
            // test IsChecked.
            if (selectedItemId == null || selectedItemId.Count == 0)
            {
                query = "SELECT * FROM(SELECT CAST(0 AS BIT) AS IsChecked , * FROM(" + query + ") t) t WHERE 1 = 1 " + customSearch;
            }
            else
            {
                var selectedItemsString = string.Join(",", selectedItemId);
                // The selected ids are joined into a comma list, so IsChecked is 1 only for rows
                // whose Id is in that list.
                query = "SELECT * FROM(SELECT CAST(CASE WHEN Id IN (" + selectedItemsString + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked , * FROM(" + query + ") t) t WHERE 1 = 1 " + customSearch;
            }

            // BuildQueryString binds startDate and endDate to {0} and {1}. GetWithPaging runs the
            // returned text with no further arguments, so the dates must be bound here.
            return _unitOfWork.BuildQueryString(query, startDate, endDate);
        }

        /// <summary>
        /// Получения Id действущих плптежей физ. лица в периоде
        /// </summary>
        /// <param name="startDate">дата периода на</param>
        /// <param name="endDate">дата периода по</param>
        /// <param name="personNumber">Id физ. лица</param>
        /// <param name="selectedItemsId">Id выбранных платежей</param>
        /// <param name="search">Поиск по полям</param>
        /// <param name="customSearch">customSearch</param>
        public List<long> GetIdSelectItemForGISGMPPaymentOnPerson(DateTime startDate, DateTime endDate,
                  long personNumber, List<long> selectedItemsId, string search, string customSearch)
        {
            // Both dates are normalised here because the query below compares
            // PaymentTypePaymentDate against {0} and {1} directly.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // The layers, from inside out: the innermost select narrows the columns and filters by
            // date, person and search; the middle one adds IsExistPaymentDocument and IsChecked;
            // the next applies customSearch; the outermost keeps only Id. search lands inside the
            // innermost WHERE, so it can use vwpg columns; customSearch sees the computed flags.
            string query = @"SELECT Id FROM(SELECT IsExistPaymentDocument, IsChecked, PaymentTypeAmount, PaymentTypePaymentDate, PaymentTypeSupplierBillID, PaymentTypeNarrative, MoneySum, Residue, Id
                                FROM(
                                SELECT CAST(CASE WHEN vwAllPayment_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument, 
                                CAST(0 AS BIT) AS IsChecked, * FROM(
                                    SELECT
                                    PaymentTypeAmount,
                                    PaymentTypePaymentDate,
                                    PaymentTypeSupplierBillID,
                                    PaymentTypeNarrative,
                                    MoneySum,
                                    Residue,
                                    vwpg.Id,
                                    pd.Id AS vwAllPayment_Id 
                                    FROM vwGISGMPPayment vwpg LEFT JOIN vwAllPayment pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId 
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.PersonNumber = {2}) " + search + ") t) t WHERE 1 = 1 " + customSearch + ") t";

            // With selected ids, the query is rebuilt identically except that IsChecked comes from
            // the list, so a customSearch on IsChecked can keep or drop exactly the selected rows.
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                var selectedItemsString = string.Join(",", selectedItemsId);
                query = @"SELECT Id FROM(SELECT IsExistPaymentDocument, IsChecked, PaymentTypeAmount, PaymentTypePaymentDate, PaymentTypeSupplierBillID, PaymentTypeNarrative, MoneySum, Residue, Id
                                FROM(
                                SELECT CAST(CASE WHEN vwAllPayment_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument, 
                                 CAST(CASE WHEN Id IN (" + selectedItemsString + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked, * FROM(" +
                                @"
                                    SELECT
                                    PaymentTypeAmount,
                                    PaymentTypePaymentDate,
                                    PaymentTypeSupplierBillID,
                                    PaymentTypeNarrative,
                                    MoneySum,
                                    Residue,
                                    vwpg.Id,
                                    pd.Id AS vwAllPayment_Id 
                                    FROM vwGISGMPPayment vwpg LEFT JOIN vwAllPayment pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId 
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.PersonNumber = {2}) " + search + ") t) t WHERE 1 = 1 " + customSearch + ") t";
            }

            // There is no paging, so every matching Id comes back. The arguments bind in the order
            // startDate, endDate, personNumber to {0}, {1}, {2}.
            return _unitOfWork.ExecuteQuery<long>(query, startDate, endDate, personNumber).ToList();
        }

        /// <summary>
        /// Получения данных платежей физ. лица
        /// </summary>
        /// <param name="start">Начиная с какого значения</param>
        /// <param name="limit">Размер страницы</param>
        /// <param name="sort">ПОле сортировки</param>
        /// <param name="search">Поиск по полям</param>
        /// <param name="customSearch">customSearch</param>
        /// <param name="startDate">дата периода на</param>
        /// <param name="endDate">дата периода по</param>
        /// <param name="personNumber">Id нарушителя</param>
        /// <param name="selectedItemsId">Id выбранных платежей</param>
        /// <param name="count">Количество записей</param>
        public List<GISGMPPaymentShortView> GetWithPagingForGISGMPPaymentOnPersonData(int start, int limit, string sort, string search, string customSearch, DateTime startDate, DateTime endDate,
            long personNumber, List<long> selectedItemsId, out ITotalCounter count)
        {
            // The dates are normalised before being bound to both the count query and the page
            // query below.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // Only these nine columns come back and are read into GISGMPPaymentShortView. Amounts
            // are taken as PaymentTypeAmountText here, which the count query below sums.
            string query = @"SELECT IsExistPaymentDocument, IsChecked, PaymentTypeAmountText, PaymentTypePaymentDate, PaymentTypeSupplierBillID, PaymentTypeNarrative, MoneySum, Residue, Id
                                FROM(
                                SELECT CAST(CASE WHEN vwAllPayment_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument, 
                                CAST(0 AS BIT) AS IsChecked, * FROM(
                                    SELECT
                                    PaymentTypeAmountText,
                                    PaymentTypePaymentDate,
                                    PaymentTypeSupplierBillID,
                                    PaymentTypeNarrative,
                                    MoneySum,
                                    Residue,
                                    vwpg.Id,
                                    pd.Id AS vwAllPayment_Id 
                                    FROM vwGISGMPPayment vwpg LEFT JOIN vwAllPayment pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId 
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.PersonNumber = {2}) " + search + ") t) t WHERE 1 = 1 " + customSearch;
            // A non-empty selection rebuilds the same query with a computed IsChecked; null or
            // empty keeps the constant 0 and avoids an empty IN list.
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                var selectedItemsString = string.Join(",", selectedItemsId);
                query = @"SELECT IsExistPaymentDocument, IsChecked, PaymentTypeAmountText, PaymentTypePaymentDate, PaymentTypeSupplierBillID, PaymentTypeNarrative, MoneySum, Residue, Id
                                FROM(
                                SELECT CAST(CASE WHEN vwAllPayment_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument, 
                                 CAST(CASE WHEN Id IN (" + selectedItemsString + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked, * FROM(" +
                                @"
                                    SELECT
                                    PaymentTypeAmountText,
                                    PaymentTypePaymentDate,
                                    PaymentTypeSupplierBillID,
                                    PaymentTypeNarrative,
                                    MoneySum,
                                    Residue,
                                    vwpg.Id,
                                    pd.Id AS vwAllPayment_Id 
                                    FROM vwGISGMPPayment vwpg LEFT JOIN vwAllPayment pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId 
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.PersonNumber = {2}) " + search + ") t) t WHERE 1 = 1 " + customSearch;
            }

            // The count row carries both the number of matching rows and their summed
            // PaymentTypeAmountText over all pages, with the same three arguments as the page
            // query.
            count = _unitOfWork.ExecuteQuery<GISGMPPaymentTotalCounter>("SELECT COUNT(*) AS Count, SUM(PaymentTypeAmountText) AS PaymentTypeAmountText FROM (" + query + ") t", startDate, endDate,
                        personNumber).First();

            // The page query gets the identical string and arguments, so the page rows are a slice
            // of what the count above measured.
            return _unitOfWork.ExecuteQuery<GISGMPPaymentShortView>(GetPaging(query, start, limit, sort), startDate, endDate, personNumber).ToList();
        }

        /// <summary>
        /// Получения данных платежей соответствующие поиску
        /// </summary>
        /// <param name="start">Начиная с какого значения</param>
        /// <param name="limit">Размер страницы</param>
        /// <param name="sort">ПОле сортировки</param>
        /// <param name="search">Поиск по полям</param>
        /// <param name="customSearch">customSearch</param>
        /// <param name="startDate">дата периода на</param>
        /// <param name="endDate">дата периода по</param>
        /// <param name="personNumber">Id нарушителя</param>
        /// <param name="selectedItemsId">Id выбранных платежей</param>
        /// <param name="uipPerson">Список УИП№ по которым нужно сделать поиск</param>
        /// <param name="count">Количество записей</param>
        public List<GISGMPPaymentView> GetWithPagingForForGISGMPPaymentSelectData(int start, int limit, string sort, string search, string customSearch, DateTime startDate, DateTime endDate,
         long? personNumber, List<long> selectedItemsId, List<string> uipPerson, out int count)
        {
            // The helper returns SQL with every argument already bound, so the count and page
            // queries below pass none.
            var query = GetWithPagingForForGISGMPPaymentSelectDataQuery(search, customSearch, startDate, endDate, personNumber, selectedItemsId, uipPerson);

            // Count is just the row total here; no amount sum is computed for this grid.
            count = _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM (" + query + ") t").First();

            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(GetPaging(query, start, limit, sort)).ToList();
        }

        /// <summary>
        /// Получения запроса получаения данных платежей соответствующие поиску
        /// </summary>
        /// <param name="search">Поиск по полям</param>
        /// <param name="customSearch">customSearch</param>
        /// <param name="startDate">дата периода на</param>
        /// <param name="endDate">дата периода по</param>
        /// <param name="personNumber">Id нарушителя</param>
        /// <param name="selectedItemsId">Id выбранных платежей</param>
        /// <param name="uipPerson">Список УИП№ по которым нужно сделать поиск</param>
        protected string GetWithPagingForForGISGMPPaymentSelectDataQuery(string search, string customSearch, DateTime startDate, DateTime endDate,
         long? personNumber, List<long> selectedItemsId, List<string> uipPerson)
        {
            // The period bounds are normalised before BuildQueryString binds them into the text.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            if (uipPerson != null && uipPerson.Count > 0)
            {
                // Each payer identifier is quoted, with null turned into '' and single quotes
                // doubled. For example, ["123", "O'K"] appends " AND
                // vwpg.PaymentTypePayerIdentifier IN ('123','O''K') " to search, so it applies
                // inside the innermost WHERE.
                search += " AND vwpg.PaymentTypePayerIdentifier IN (" + string.Join(",", uipPerson.Select(x => "'" + (x ?? string.Empty).Replace("'", "''") + "'")) + ") ";
            }

            // Rows with a null Person_Id always pass. Otherwise ISNULL({2}, vwpg.PersonNumber)
            // turns a null personNumber into a comparison of the column with itself, which keeps
            // rows whose PersonNumber is not null; a given personNumber keeps only that person.
            // This query joins PaymentDocumentSet rather than vwAllPayment.
            string query = @"SELECT * FROM(SELECT CAST(CASE WHEN PaymentDocumentSet_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument,
                                    CAST(0 AS BIT) AS IsChecked, * FROM(
                                    SELECT vwpg.*, pd.Id AS PaymentDocumentSet_Id FROM vwGISGMPPayment vwpg
                                    LEFT JOIN PaymentDocumentSet pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.Person_Id IS NULL OR vwpg.PersonNumber =ISNULL({2},vwpg.PersonNumber))"
                                     + search + ") t) t WHERE 1 = 1 " + customSearch;

            // A non-empty selection rebuilds the same layers with IsChecked computed from the
            // joined id list; otherwise IsChecked stays 0.
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                var selectedItemsString = string.Join(",", selectedItemsId);
                query = @"SELECT * FROM(SELECT CAST(CASE WHEN PaymentDocumentSet_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument,
                                    CAST(CASE WHEN Id IN (" + selectedItemsString + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked, * FROM(" +
                                     @"
                                    SELECT vwpg.*, pd.Id AS PaymentDocumentSet_Id FROM vwGISGMPPayment vwpg
                                    LEFT JOIN PaymentDocumentSet pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.Person_Id IS NULL OR vwpg.PersonNumber =ISNULL({2},vwpg.PersonNumber))"
                                   + search + ") t) t WHERE 1 = 1 " + customSearch;
            }
            // Binds startDate, endDate and personNumber to {0}, {1} and {2}, so the returned text
            // is run later without arguments.
            return _unitOfWork.BuildQueryString(query, startDate, endDate, personNumber);
        }


        /// <summary>
        /// Получения Id платежей  в периоде для страницы выбора нарушителя
        /// </summary>
        /// <param name="startDate">дата периода на</param>
        /// <param name="endDate">дата периода по</param>
        /// <param name="personNumber">Id нарушителя</param>
        /// <param name="selectedItemsId">Id выбранных платежей</param>
        /// <param name="search">Поиск по полям</param>
        /// <param name="customSearch">customSearch</param>
        public List<long> GetIdSelectItemForGISGMPPaymentSelectData(DateTime startDate, DateTime endDate,
               long personNumber, List<long> selectedItemsId, string search, string customSearch)
        {
            // The dates are normalised before being bound to the BETWEEN placeholders.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // The filters match GetWithPagingForForGISGMPPaymentSelectDataQuery, except that
            // personNumber is a non-null long compared directly, and only Id is returned, without
            // paging.
            string query = @"SELECT Id FROM(SELECT * FROM(SELECT CAST(CASE WHEN PaymentDocumentSet_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument,
                                    CAST(0 AS BIT) AS IsChecked, * FROM(
                                    SELECT vwpg.*, pd.Id AS PaymentDocumentSet_Id FROM vwGISGMPPayment vwpg
                                    LEFT JOIN PaymentDocumentSet pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.Person_Id IS NULL OR vwpg.PersonNumber ={2})"
                                      + search + ") t) t WHERE 1 = 1 " + customSearch + ") t";

            // With selected ids, IsChecked is computed from the list, so customSearch conditions
            // on IsChecked act on exactly those rows.
            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                var selectedItemsString = string.Join(",", selectedItemsId);
                query = @"SELECT Id FROM(SELECT * FROM(SELECT CAST(CASE WHEN PaymentDocumentSet_Id IS NULL THEN 0 ELSE 1 END AS bit) AS IsExistPaymentDocument,
                                    CAST(CASE WHEN Id IN (" + selectedItemsString + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked, * FROM(" +
                                     @"
                                    SELECT vwpg.*, pd.Id AS PaymentDocumentSet_Id FROM vwGISGMPPayment vwpg
                                    LEFT JOIN PaymentDocumentSet pd ON vwpg.PaymentTypePaymentIdentificationDataTypeSystemIdentifier = pd.GISGMPPaymentId
                                    WHERE vwpg.PaymentTypePaymentDate BETWEEN {0} AND {1} AND (vwpg.Person_Id IS NULL OR vwpg.PersonNumber ={2})"
                                       + search + ") t) t WHERE 1 = 1 " + customSearch + ") t";
            }

            // Every matching Id is returned; the arguments bind to {0}, {1} and {2} in the order
            // startDate, endDate, personNumber.
            return _unitOfWork.ExecuteQuery<long>(query, startDate, endDate, personNumber).ToList();
        }

        /// <summary>
        /// Получения Id платежей  с учетом фильтров  страницы выбора всех платежей
        /// </summary>
        /// <param name="startDate">дата периода на</param>
        /// <param name="endDate">дата периода по</param>
        /// <param name="inspectorateId">Id территориального органа</param>
        /// <param name="listOKTMO">Список ОКТМО</param>
        /// <param name="selectedItemsId">Id выбранных платежей</param>
        /// <param name="search">Поиск по полям</param>
        /// <param name="customSearch">customSearch</param>
        public List<long> GetIdSelectItem(DateTime startDate, DateTime endDate, long? inspectorateId, List<OKATO> listOKTMO,
                 List<long> selectedItemsId, string search, string customSearch)
        {
            // The dates are normalised so that the BETWEEN bounds match the ones the paged grid
            // uses for the same inputs.
            startDate = startDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // {2} appears twice and both uses take inspectorateId. A null value makes "{2} IS
            // NULL" true, so rows of every inspectorate pass; a value keeps only Inspectorate_Id
            // equal to it.
            string query = @"SELECT * FROM vwGISGMPPayment WHERE PaymentTypePaymentDate BETWEEN {0} AND {1} AND ({2} IS NULL OR Inspectorate_Id = {2})";
            // No alias prefix is passed because this query reads the single view without a join.
            query += GetOKTMOFilter(listOKTMO);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // search follows the OKATO fragment, so it must start with AND; blank or null adds
                // nothing.
                query += search;
            }

            if (selectedItemsId != null && selectedItemsId.Count > 0)
            {
                var selectedItemsString = string.Join(",", selectedItemsId);
                // The selected ids set IsChecked; the outer customSearch filter runs on that
                // column, and only Id is kept.
                query = "SELECT Id FROM(SELECT * FROM(SELECT CAST(CASE WHEN Id IN (" + selectedItemsString + ")THEN 1 ELSE 0 END AS BIT ) AS IsChecked , * FROM(" + query + ") t) t WHERE 1 = 1 " + customSearch + ") t";
            }
            else
            {
                // With no selection, IsChecked is 0 for every row, so a customSearch requiring
                // checked rows returns an empty list.
                query = "SELECT Id FROM(SELECT * FROM(SELECT CAST(0 AS BIT) AS IsChecked , * FROM(" + query + ") t) t WHERE 1 = 1 " + customSearch + ") t";
            }

            // Arguments bind to {0}, {1} and {2}; a null inspectorateId removes the inspectorate
            // condition as described above.
            return _unitOfWork.ExecuteQuery<long>(query, startDate, endDate, inspectorateId).ToList();
        }

        /// <summary>
        /// Получение части запроса для выборки данных по ОКТМО
        /// </summary>
        /// <param name="listOKTMO">Список ОКТМО</param>
        /// <param name="nameTable">Имя таблицы</param>
        protected string GetOKTMOFilter(List<OKATO> listOKTMO, string nameTable = null)
        {
            // Returns an empty string when the list is null or empty, so callers can append the
            // result unconditionally.
            var oktFilter = string.Empty;
            if (listOKTMO != null && listOKTMO.Count() > 0)
            {
                // A null nameTable concatenates as empty, giving an unqualified "OKATO IN (".
                oktFilter = " AND " + nameTable + "OKATO IN (";
                string codes = string.Empty;
                foreach (var oktmo in listOKTMO)
                {
                    // A null Code becomes an empty string, and each single quote is doubled so it
                    // stays inside the SQL literal. For example, codes "45000" and "46'1" with
                    // nameTable "vwpg." give " AND vwpg.OKATO IN ('45000','46''1') ".
                    var code = (oktmo.Code ?? string.Empty).Replace("'", "''");
                    // codes is blank only before the first item is added, since a quoted code,
                    // even '', is never whitespace; every later code is therefore preceded by a
                    // comma.
                    if (string.IsNullOrWhiteSpace(codes))
                    {
                        codes = "'" + code + "'";
                    }
                    else
                    {
                        codes += ",'" + code + "'";
                    }
                }
                oktFilter += codes + ") ";
            }
            return oktFilter;
        }

        /// <summary>
        /// Получения платежа по системному идентификатору
        /// </summary>
        /// <param name="systemIdentifier">Системный идентификатор</param>
        public GISGMPPaymentView GetBySystemIdentifier(string systemIdentifier)
        {
            // FirstOrDefault returns null when no payment has this system identifier and the first
            // returned row when several do.
            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>(@"SELECT * FROM vwGISGMPPayment WHERE PaymentTypePaymentIdentificationDataTypeSystemIdentifier = {0}",
                systemIdentifier).FirstOrDefault();
        }

        /// <summary>
        /// Получения всех платежей что получал нарушитель
        /// </summary>
        /// <param name="personNumber">Id нарушителя</param>
        public List<GISGMPPaymentView> GetAllPaymentViewByPersonNumber(long personNumber)
        {
            // Returns every view row for the person, with no date filter, sorting or paging.
            return _unitOfWork.ExecuteQuery<GISGMPPaymentView>("SELECT * FROM vwGISGMPPayment p WHERE p.PersonNumber = {0}", personNumber).ToList();
        }
        /// <summary>
        /// Реестр учета администраивных штрафов, без строгого ПЗ
        /// </summary>
        public List<GISGMPObjectSummaryReportView> GISGMPPaymentSummaryReport(DateTime? beginDate, DateTime? endDate)
        {
            // The SQL text, with its dates already bound, comes from
            // GISGMPPaymentSummaryReportQuery, so ExecuteQuery is called without arguments.
            return _unitOfWork.ExecuteQuery<GISGMPObjectSummaryReportView>(GISGMPPaymentSummaryReportQuery(beginDate, endDate)).ToList();
        }

        /// <summary>
        /// Public so callers can get the bound report SQL without running it.
        /// </summary>
        public string GISGMPPaymentSummaryReportQuery(DateTime? beginDate, DateTime? endDate)
        {
            // A null begin date falls back to 1 January of the current year and a null end date to
            // now, so a call with both null covers the year to date.
            beginDate = (beginDate ?? new DateTime(DateTime.Now.Year, 1, 1)).StartOfDay();
            endDate = (endDate ?? DateTime.Now).EndOfDay();

            // Report rows come from the table-valued function dbo.fnGISGMPPaymentSummaryReport,
            // called with the two bound dates and ordered by InspectorateName.
            return _unitOfWork.BuildQueryString("SELECT * FROM dbo.fnGISGMPPaymentSummaryReport ({0}, {1}) ORDER BY InspectorateName", beginDate, endDate);
        }
    }
}
