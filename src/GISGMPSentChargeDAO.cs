/*
 * Keeps snapshots of charges as they were at a successful send. Add copies a charge's fields into
 * a new GISGMPSentCharge and stamps it with the current time as its successful send date.
 * GetLastSuccessfulSentByUIN returns the newest such snapshot for a bill ID. That snapshot is the
 * baseline that GISGMPSentHelper.GISGMPObjectEqual compares against when it looks for changed
 * fields.
 */
using System;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPSentChargeDAO : AbstractDAO<GISGMPSentCharge>
    {
        public GISGMPSentChargeDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        {
        }

        public GISGMPSentCharge GetLastSuccessfulSentByUIN(string uin)
        {
            // Rows without SuccessfulSendDate are excluded, and the newest date wins. If a bill
            // has snapshots from two sends, the later one is returned. With none, the result is
            // null.
            return _unitOfWork.ExecuteQuery<GISGMPSentCharge>(@"SELECT TOP 1 * FROM GISGMPSentChargeSet WHERE BillSupplierBillID = {0} AND SuccessfulSendDate IS NOT NULL ORDER BY SuccessfulSendDate DESC", uin).FirstOrDefault();
        }

        /// <summary>
        /// The new snapshot is only added to the context and is not saved here; the caller must
        /// save the unit of work for it to persist and become visible to
        /// GetLastSuccessfulSentByUIN.
        /// </summary>
        public GISGMPSentCharge Add(GISGMPCharge gisgmpCharge)
        {
            // Only the listed properties are copied, and Id is not set, so every call creates a
            // separate history row. A charge property missing from this list is absent from the
            // snapshot, and any comparison that uses such a field would read it from the
            // snapshot's own value.
            var gisgmpSentCharge = new GISGMPSentCharge
            {
                AltPayerIdentifier = gisgmpCharge.AltPayerIdentifier,
                ApplicationID = gisgmpCharge.ApplicationID,
                BillBillDate = gisgmpCharge.BillBillDate,
                BillBillFor = gisgmpCharge.BillBillFor,
                BillMainSupplierBillID = gisgmpCharge.BillMainSupplierBillID,
                BillSupplierBillID = gisgmpCharge.BillSupplierBillID,

                BillSupplierOrgInfoAccountAccount = gisgmpCharge.BillSupplierOrgInfoAccountAccount,
                BillSupplierOrgInfoAccountBankBIK = gisgmpCharge.BillSupplierOrgInfoAccountBankBIK,
                BillSupplierOrgInfoAccountBankCorrespondentBankAccount = gisgmpCharge.BillSupplierOrgInfoAccountBankCorrespondentBankAccount,
                BillSupplierOrgInfoAccountBankName = gisgmpCharge.BillSupplierOrgInfoAccountBankName,
                BillSupplierOrgInfoAccountBankSWIFT = gisgmpCharge.BillSupplierOrgInfoAccountBankSWIFT,
                BillSupplierOrgInfoAccountSubAccount = gisgmpCharge.BillSupplierOrgInfoAccountSubAccount,
                BillSupplierOrgInfoINN = gisgmpCharge.BillSupplierOrgInfoINN,
                BillSupplierOrgInfoKPP = gisgmpCharge.BillSupplierOrgInfoKPP,
                BillSupplierOrgInfoName = gisgmpCharge.BillSupplierOrgInfoName,
                BillSupplierOrgInfoOGRN = gisgmpCharge.BillSupplierOrgInfoOGRN,

                BillTotalAmount = gisgmpCharge.BillTotalAmount,
                BillURL = gisgmpCharge.BillURL,
                BillValidUntil = gisgmpCharge.BillValidUntil,
                BillVersion = gisgmpCharge.BillVersion,


                BudgetIndexPaymentType = gisgmpCharge.BudgetIndexPaymentType,
                BudgetIndexPurpose = gisgmpCharge.BudgetIndexPurpose,
                BudgetIndexStatus = gisgmpCharge.BudgetIndexStatus,
                BudgetIndexTaxDocDate = gisgmpCharge.BudgetIndexTaxDocDate,
                BudgetIndexTaxDocNumber = gisgmpCharge.BudgetIndexTaxDocNumber,
                BudgetIndexTaxPeriod = gisgmpCharge.BudgetIndexTaxPeriod,
                ChangeDate = gisgmpCharge.ChangeDate,
                ChangeStatus = gisgmpCharge.ChangeStatus,

                DiscountDate = gisgmpCharge.DiscountDate,
                DiscountSize = gisgmpCharge.DiscountSize,
                DutyResidueSum = gisgmpCharge.DutyResidueSum,
                ErrorText = gisgmpCharge.ErrorText,
                Inspectorate_Id = gisgmpCharge.Inspectorate_Id,
                Inspector_Id = gisgmpCharge.Inspector_Id,
                IsSended = gisgmpCharge.IsSended,
                KBK = gisgmpCharge.KBK,
                LSvFO = gisgmpCharge.LSvFO,
                LSvUFK = gisgmpCharge.LSvUFK,
                MultiplierSize = gisgmpCharge.MultiplierSize,
                OKATO = gisgmpCharge.OKATO,
                Operation_Id = gisgmpCharge.Operation_Id,

                PackageDate = gisgmpCharge.PackageDate,
                PackageId = gisgmpCharge.PackageId,
                PayerName = gisgmpCharge.PayerName,
                Person_Id = gisgmpCharge.Person_Id,
                PguId = gisgmpCharge.PguId,
                QuittanceStatus = gisgmpCharge.QuittanceStatus,
                SrvCode = gisgmpCharge.SrvCode,
                StatusProcessingQuittance = gisgmpCharge.StatusProcessingQuittance,
                SuccessfulSendDate = DateTime.Now,
                TOFK = gisgmpCharge.TOFK,
                TreasureBranch = gisgmpCharge.TreasureBranch,
                UnifiedPayerIdentifier = gisgmpCharge.UnifiedPayerIdentifier
            };

            // The entity is added through the unit of work's generic set, so it joins whatever
            // else that unit of work saves next.
            _unitOfWork.DbSet<GISGMPSentCharge>().Add(gisgmpSentCharge);
            // The returned instance is the tracked entity, so changes made to it before saving are
            // stored too.
            return gisgmpSentCharge;
        }
    }
}
