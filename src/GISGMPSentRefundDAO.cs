/*
 * Keeps snapshots of refunds as they were at a successful send. Add copies a refund's fields into
 * a new GISGMPSentRefund dated now. GetLastSuccessfulSentByUIV returns the newest snapshot for a
 * refund ID. GISGMPRefundDAO.CheckChange uses that snapshot as the baseline when it decides
 * whether a refund has changed since it was last sent.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPSentRefundDAO : AbstractDAO<GISGMPSentRefund>
    {
        public GISGMPSentRefundDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        public GISGMPSentRefund GetLastSuccessfulSentByUIV(string uiv)
        {
            // Only rows with a SuccessfulSendDate count, and the newest one is returned. A refund
            // with no successful send yields null, which CheckChange treats as no change.
            return _unitOfWork.ExecuteQuery<GISGMPSentRefund>(@"SELECT TOP 1 * FROM GISGMPSentRefundSet WHERE RefundId = {0} AND SuccessfulSendDate IS NOT NULL ORDER BY SuccessfulSendDate DESC", uiv).FirstOrDefault();
        }

        /// <summary>
        /// The snapshot is added to the context but not saved; the caller's save makes it
        /// persistent and eligible for the lookup above.
        /// </summary>
        public GISGMPSentRefund Add(GISGMPRefund gisgmpRefund)
        {
            // Id is left unset, so each call adds a new history row. Only the listed properties
            // are copied, and SuccessfulSendDate is the time of this call, not a value from the
            // refund. Fields absent from this list cannot be carried into a later comparison from
            // the snapshot.
            var gisgmpSentRefund = new GISGMPSentRefund
            {
                BudgetLevel = gisgmpRefund.BudgetLevel,
                ChangeDate = gisgmpRefund.ChangeDate,
                ChangeStatus = gisgmpRefund.ChangeStatus,
                ErrorText = gisgmpRefund.ErrorText,
                Inspectorate_Id = gisgmpRefund.Inspectorate_Id,
                Inspector_Id = gisgmpRefund.Inspector_Id,
                IsSended = gisgmpRefund.IsSended,
                KBK = gisgmpRefund.KBK,
                OKATO = gisgmpRefund.OKATO,
                PackageId = gisgmpRefund.PackageId,
                Person_Id = gisgmpRefund.Person_Id,
                Reason = gisgmpRefund.Reason,
                RefundApplicationAmount = gisgmpRefund.RefundApplicationAmount,
                RefundApplicationAppDate = gisgmpRefund.RefundApplicationAppDate,
                RefundApplicationAppNum = gisgmpRefund.RefundApplicationAppNum,
                RefundApplicationPaymentIdentificationDataTypeSystemIdentifier = gisgmpRefund.RefundApplicationPaymentIdentificationDataTypeSystemIdentifier,
                RefundApplicationPurpose = gisgmpRefund.RefundApplicationPurpose,
                RefundApplicationСashType = gisgmpRefund.RefundApplicationСashType,
                RefundBasisDocDate = gisgmpRefund.RefundBasisDocDate,
                RefundBasisDocKind = gisgmpRefund.RefundBasisDocKind,
                RefundBasisDocNumber = gisgmpRefund.RefundBasisDocNumber,
                RefundDocDate = gisgmpRefund.RefundDocDate,
                RefundId = gisgmpRefund.RefundId,
                RefundPayeePayerBankAccountNumber = gisgmpRefund.RefundPayeePayerBankAccountNumber,
                RefundPayeePayerBankBik = gisgmpRefund.RefundPayeePayerBankBik,
                RefundPayeePayerBankCorrespondentBankAccount = gisgmpRefund.RefundPayeePayerBankCorrespondentBankAccount,
                RefundPayeePayerBankName = gisgmpRefund.RefundPayeePayerBankName,
                RefundPayeePayerBankPayeeAccount = gisgmpRefund.RefundPayeePayerBankPayeeAccount,
                RefundPayeePayerIdentifier = gisgmpRefund.RefundPayeePayerIdentifier,
                RefundPayeePayerKBK = gisgmpRefund.RefundPayeePayerKBK,
                RefundPayeePayerName = gisgmpRefund.RefundPayeePayerName,
                RefundPayeePayerOKTMO = gisgmpRefund.RefundPayeePayerOKTMO,
                RefundPayerINN = gisgmpRefund.RefundPayerINN,
                RefundPayerKPP = gisgmpRefund.RefundPayerKPP,
                RefundPayerName = gisgmpRefund.RefundPayerName,
                RefundPayerOGRN = gisgmpRefund.RefundPayerOGRN,
                RefundPayerUBP = gisgmpRefund.RefundPayerUBP,
                Version = gisgmpRefund.Version,
                SuccessfulSendDate = DateTime.Now
            };

            // Adding through the shared unit of work ties the snapshot to the same save as any
            // refund changes made in that unit of work.
            _unitOfWork.DbSet<GISGMPSentRefund>().Add(gisgmpSentRefund);
            // The caller gets the tracked instance, so edits made to it before saving are kept.
            return gisgmpSentRefund;
        }
    }
}
