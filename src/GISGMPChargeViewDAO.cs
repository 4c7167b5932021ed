/*
 * Reads GISGMP charges from the vwGISGMPCharge view through raw SQL run by the shared unit of
 * work, filtering by date range, inspectorate, person, operation, PGU id or service code, and can
 * also run a summary report function. Most methods build one SQL string and append optional filter
 * fragments before passing positional arguments to ExecuteQuery. Deletion does not touch the view:
 * Delete loads the underlying GISGMPCharge through GISGMPChargeDAO, checks its status, deletes it
 * and refreshes exam charges. DeleteAndCommit adds the save step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Exam;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPChargeViewDAO : AbstractDAO<GISGMPChargeView>, IGISGMPChargeViewDAO
    {
        public GISGMPChargeViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Dates are widened to whole days, so equal start and end dates cover that full day. A
        /// null Inspectorate_Id makes the "{2} IS NULL" test true and disables that filter.
        /// </summary>
        public List<GISGMPChargeView> GetAll(DateTime startDate, DateTime endDate, long? Inspectorate_Id,
            bool isNotSended,
            bool isNotPayed, string number = null)
        {
            DateTime sDate = DateHelper.StartOfDay(startDate);
            DateTime fDate = DateHelper.EndOfDay(endDate);
            string personFilter = string.Empty;
            if (!string.IsNullOrEmpty(number))
            {
                // The fourth argument is always passed as "%" + number + "%"; for number "123" it
                // matches any BillSupplierBillID containing 123. When number is empty, the
                // fragment is omitted, so that argument is unused.
                personFilter = " AND BillSupplierBillID LIKE {3}";
            }
            string payedFilter = string.Empty;
            if (isNotPayed)
            {
                // Rows with no status text count as unpaid, as do rows whose text differs from
                // both listed statuses.
                payedFilter =
                    " AND (QuittanceStatusText IS NULL OR (QuittanceStatusText<>'Сквитировано' AND QuittanceStatusText<>'Сквитировано с отсутствующим в системе платежом')) ";
            }
            string sendedFilter = string.Empty;
            if (isNotSended)
            {
                sendedFilter = " AND IsSended=0";
            }
            return
                _unitOfWork.ExecuteQuery<GISGMPChargeView>(
                    @"SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {0} AND {1} AND ({2} IS NULL OR Inspectorate_Id={2})" +
                    sendedFilter + payedFilter + personFilter, sDate, fDate, Inspectorate_Id, "%" + number + "%").ToList();
        }

        /// <summary>
        /// Unlike GetAll, there is no date filter here: every charge of the operation is returned.
        /// </summary>
        public List<GISGMPChargeView> GetAllByOperationId(long operationId, bool isNotSended,
            bool isNotPayed)
        {
            string payedFilter = "";
            if (isNotPayed)
            {
                // ISNULL maps a missing QuittanceStatus to 2, so only status 0 is excluded;
                // UsedAmount must also be zero.
                payedFilter = " AND (UsedAmount = 0 AND ISNULL(QuittanceStatus, 2) <> 0) ";
            }
            if (isNotSended)
            {
                return
                    _unitOfWork.ExecuteQuery<GISGMPChargeView>(
                        @"SELECT * FROM vwGISGMPCharge WHERE Operation_Id = {0} AND IsSended=0" +
                        payedFilter, operationId).ToList();
            }
            else
            {
                return
                    _unitOfWork.ExecuteQuery<GISGMPChargeView>(
                        @"SELECT * FROM vwGISGMPCharge WHERE Operation_Id = {0}" +
                        payedFilter, operationId).ToList();
            }
        }

        public List<GISGMPChargeView> GetByPersonNumber(long? personNumber)
        {
            return _unitOfWork.ExecuteQuery<GISGMPChargeView>(@"SELECT * FROM vwGISGMPCharge WHERE PersonNumber = {0}", personNumber).ToList();
        }

        /// <summary>
        /// Returns only charges with no operation, since ISNULL(Operation_Id,0) = 0 matches both
        /// null and zero. A null personId drops the person filter and returns all such charges in
        /// the date range.
        /// </summary>
        public List<GISGMPChargeView> GetByPersonId(DateTime startDate, DateTime endDate, long? personId,
            bool isNotSended, bool isNotPayed)
        {
            DateTime sDate = DateHelper.StartOfDay(startDate);
            DateTime fDate = DateHelper.EndOfDay(endDate);
            string payedFilter = "";
            if (isNotPayed)
            {
                payedFilter = " AND (UsedAmount = 0 AND ISNULL(QuittanceStatus, 2) <> 0) ";
            }
            if (isNotSended)
            {
                return
                    _unitOfWork.ExecuteQuery<GISGMPChargeView>(
                        @"SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {0} AND {1} AND ({2} IS NULL OR Person_Id={2}) AND ISNULL(Operation_Id,0) = 0 AND IsSended = 0" +
                        payedFilter, sDate, fDate, personId).ToList();
            }
            else
            {
                return
                    _unitOfWork.ExecuteQuery<GISGMPChargeView>(
                        @"SELECT * FROM vwGISGMPCharge WHERE BillBillDate BETWEEN {0} AND {1} AND ({2} IS NULL OR Person_Id={2}) AND ISNULL(Operation_Id,0) = 0" +
                        payedFilter, sDate, fDate, personId).ToList();
            }
        }

        public List<GISGMPChargeView> GetAllByPersonId(long? personId)
        {
            return
                _unitOfWork.ExecuteQuery<GISGMPChargeView>(
                    @"SELECT * FROM vwGISGMPCharge WHERE Person_Id={0}", personId).ToList();
        }

        public override GISGMPChargeView Create()
        {
            return null;
        }

        /// <summary>
        /// Single throws when no view row has this Id, rather than returning null.
        /// </summary>
        public override GISGMPChargeView GetById(long id)
        {
            return
                _unitOfWork.ExecuteQuery<GISGMPChargeView>(@"SELECT * FROM vwGISGMPCharge WHERE Id = {0}", id).Single();
        }

        public long? GetInspectorateIdById(long id)
        {
            // Single throws if the Id is absent; a row with no inspectorate gives null.
            return _unitOfWork.ExecuteQuery<long?>(@"SELECT Inspectorate_Id FROM vwGISGMPCharge WHERE Id = {0}", id).Single();
        }

        /// <summary>
        /// Delete runs first and SaveChanges only after it succeeds. Any failure from either step
        /// is rethrown as ApplicationException carrying only the original message text.
        /// </summary>
        public override void DeleteAndCommit(long id)
        {
            try
            {
                this.Delete(id);
                _unitOfWork.SaveChanges();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Невозможно удалить запись. " + ex.Message);
            }
        }

        /// <summary>
        /// The entity is loaded from GISGMPChargeDAO, not from the view.
        /// </summary>
        public override void Delete(long id)
        {
            var dao = new GISGMPChargeDAO(this._unitOfWork);
            GISGMPCharge entity = dao.GetById(id);
            // A charge with a PackageId is rejected before its status is checked.
            if ((entity.PackageId != null))
                throw new ApplicationException("Запрещено удалять начисления со статусом \"В обработке\".");
            // Only a charge with ChangeStatus "1" that has not been sent is deleted; every other
            // case throws. After deleting, exam records are updated by the charge's
            // BillSupplierBillID.
            if (entity.ChangeStatus == "1" && !entity.IsSended)
            {
                dao.Delete(id);
                var daoExamineeExam = new ExamineeExamDAO(_unitOfWork);
                daoExamineeExam.UpdateGISGMPCharges(entity.BillSupplierBillID);
            }
            else
                throw new ApplicationException("Разрешено удалять только неотправленные начисления!");
        }

        public List<GISGMPChargeView> GetByPguId(string pguId)
        {
            return _unitOfWork.ExecuteQuery<GISGMPChargeView>(@"SELECT * FROM vwGISGMPCharge WHERE PguId = {0}", pguId).ToList();
        }

        public List<GISGMPChargeView> GetByPguId(string pguId, string uin)
        {
            // Excludes the charge with the given UIN, returning the other charges of the same PGU
            // request.
            return _unitOfWork.ExecuteQuery<GISGMPChargeView>(@"SELECT * FROM vwGISGMPCharge WHERE PguId = {0} AND BillSupplierBillID <> {1}", pguId, uin).ToList();
        }

        public GISGMPChargeView GetChargesByServiceCode(string pguId, string serviceCode)
        {
            // Only the first match is returned, or null when none exists.
            return _unitOfWork.ExecuteQuery<GISGMPChargeView>(@"SELECT * FROM vwGISGMPCharge WHERE PguId = {0} AND SrvCode = {1}", pguId, serviceCode).FirstOrDefault();
        }

        public List<GISGMPObjectSummaryReportView> GISGMPChargeSummaryReport(DateTime beginDate, DateTime endDate)
        {
            return _unitOfWork.ExecuteQuery<GISGMPObjectSummaryReportView>(
                @"SELECT * FROM dbo.fnGISGMPChargeSummaryReport ({0}, {1}) ORDER BY InspectorateName",
                beginDate, endDate).ToList();
        }

        public List<GISGMPChargeView> GetChargesWithoutOperation()
        {
            return
                _unitOfWork.ExecuteQueryWithoutBuildQuery<GISGMPChargeView>(GetGISGMPChargesWithoutOperationQuery()).ToList();
        }

        /// <summary>
        /// The query has no parameters, so BuildQueryString receives an empty argument array.
        /// </summary>
        protected string GetGISGMPChargesWithoutOperationQuery()
        {
            object[] args = new object[] { };
            string query = @"SELECT * FROM vwGISGMPCharge WHERE Operation_Id IS NULL OR Operation_Id = 0";
            return this._unitOfWork.BuildQueryString(query, args);
        }

        /// <summary>
        /// Reports whether a different charge (Id != id) of the same person has the same KBK,
        /// OKATO, amount and type within the three months up to the bill date. Without person_Id
        /// the method returns false.
        /// </summary>
        public bool IsExistingChargeWithSameData(string kbk, string okato, long? sum, string type, DateTime? billBillDate, long? person_Id, long id, bool isUseGISGMPServiceCatalog)
        {
            bool result;
            try
            {
                result = false;

                if (person_Id.HasValue)
                {
                    // The type is compared with SrvCode when the service catalog is in use,
                    // otherwise with BillBillFor.
                    string column = (isUseGISGMPServiceCatalog) ? "SrvCode" : "BillBillFor";
                    // Doubled braces survive string.Format as {0}..{7} placeholders for
                    // ExecuteQuery; only the column name is substituted here.
                    string query = string.Format(@"SELECT COUNT(1) FROM vwGISGMPCharge WHERE KBK = {{0}} AND OKATO = {{1}} " +
                                    "AND BillTotalAmount = {{2}} AND {0} = {{3}} AND BillBillDate BETWEEN {{4}} AND {{5}} AND Person_Id = {{6}} AND Id != {{7}}", column);

                    // The window runs from the bill date minus three months to the bill date
                    // itself; a bill dated the 15th checks back to the 15th three months earlier.
                    // A null billBillDate throws here and is caught below.
                    result = (_unitOfWork.ExecuteQuery<int>(query, kbk, okato, sum
                        , type, billBillDate.Value.AddMonths(-3), billBillDate.Value
                        , person_Id, id).Single() > 0);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a null bill date, is rethrown as a plain Exception
                // whose message holds the full text of the original.
                throw new Exception("Ошибка получения данных по начислениям:\r\n" + ExceptionHelper.GetFullMessage(ex));
            }

            return result;
        }

    }
}
