/*
 * Reads refund rows from the vwGISGMPRefund view and deletes refunds. Deletion goes through
 * GISGMPRefundDAO on the same unit of work, and the view row's Id is used as the refund entity's
 * Id. DeleteAndCommit runs Delete and then saves, wrapping any failure, including the rule
 * violations thrown by Delete, in one exception with a fixed prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data.Domain.GISGMP;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPRefundViewDAO : AbstractDAO<GISGMPRefundView>
    {
        public GISGMPRefundViewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {

        }

        public override GISGMPRefundView GetById(long id)
        {
            return _unitOfWork.ExecuteQuery<GISGMPRefundView>(@"SELECT * FROM vwGISGMPRefund WHERE Id = {0}", id).FirstOrDefault();
        }

        public List<GISGMPRefundView> GetAllView(DateTime beginDate, DateTime endDate, long? inspectorate_id)
        {
            beginDate = beginDate.StartOfDay();
            endDate = endDate.EndOfDay();

            // ISNULL makes a null inspectorate_id compare each row with its own Inspectorate_Id,
            // so all inspectorates match. Rows whose Inspectorate_Id is NULL still drop out,
            // because NULL = NULL is not true in SQL.
            return _unitOfWork.ExecuteQuery<GISGMPRefundView>(@"SELECT * FROM vwGISGMPRefund WHERE RefundDocDate BETWEEN {0} AND {1} AND Inspectorate_Id = ISNULL({2}, Inspectorate_Id)", beginDate, endDate, inspectorate_id).ToList();
        }

        public List<GISGMPRefundView> GetByPersonNumber(long? personId)
        {
            return _unitOfWork.ExecuteQuery<GISGMPRefundView>(@"SELECT * FROM vwGISGMPRefund WHERE Person_Id = {0}", personId).ToList();
        }

        public override void DeleteAndCommit(long id)
        {
            try
            {
                Delete(id);
                // Save runs only after Delete passes its checks. A rejected delete throws first,
                // so nothing is written.
                _unitOfWork.SaveChanges();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Невозможно удалить запись. " + ex.Message);
            }
        }

        public override void Delete(long id)
        {
            var gisgmpRefundDAO = new GISGMPRefundDAO(_unitOfWork);
            var gisgmpRefund = gisgmpRefundDAO.GetById(id);

            // A refund with a PackageId is rejected before its status is checked.
            if (gisgmpRefund.PackageId != null)
            {
                throw new ApplicationException(@"Запрещено удалять возврат со статусом ""В обработке"".");
            }

            // Only a refund with status "1" that has never been sent is deleted. Every other
            // status or sent state throws.
            if (gisgmpRefund.ChangeStatus == "1" && gisgmpRefund.IsSended == false)
            {
                gisgmpRefundDAO.Delete(id);
            }
            else
            {
                throw new ApplicationException("Разрешено удалять только неотправленные возвраты!");
            }
        }
    }
}
