/*
 * Contract for payment operations: creating a payment within a given unit of work, period checks
 * against a charge, and lookup by UIP. CheckLoadPaymentByPeriod returns an int and also reports
 * through a ref CheckResult, while the EPGU variant checks a charge against a list of quittances.
 * CheckGisgmpPaymentResult lists named outcome codes for payment checks.
 */
using System.Collections.Generic;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP.Interface
{
    public interface IGISGMPPaymentDAO
    {
        GISGMPPayment CreateGISGMPPayment(UnitOfWork uow, GISGMPPayment p);

        int CheckLoadPaymentByPeriod(GISGMPCharge gisgmpCharge, GISGMPPayment gisgmpPayment, ref CheckResult checkResult);
        int CheckLoadPaymentByPeriodForEPGU(GISGMPCharge gisgmpCharge, List<GISGMPQuittance> quittanceList, bool checkEndStatusStatement);

        List<GISGMPPayment> GetByUIP(string uip);
    }
}

namespace IS.DaldeNia.DAL.GISGMP
{
     /// <summary>
     /// Every member has an explicit value from 1 to 21, so the numbers stay fixed if members are
     /// reordered; several outcomes come in pairs that differ only in whether a GIS GMP payment
     /// already exists.
     /// </summary>
     public enum CheckGisgmpPaymentResult
     {
         PaymentsBothCreated = 1,
         PaymentCreated = 2,
         PaymentsBothExists = 3,
         NoDecision = 4,
         NoGisgmpCharge = 5,
         TooManyGisgmpCharges = 6,
         NoPersonOrNoPersonNumberGisgmpPaymentExists = 7,
         TooManyPaidActionsGisgmpPaymentExists = 8,
         TooManyPayments = 9,
         NoGisgmpPaymentFound = 10,
         SumsMismatchGisgmpPaymentExists = 11,
         SumsMismatchGisgmpPaymentNotExists = 12,
         KbkMismatchGisGmpPaymentExists = 13,
         KbkMismatchGisGmpPaymentNotExists = 14,
         NoPersonOrNoPersonNumberGisgmpPaymentNotExists = 15,
         TooManyPaidActionsGisgmpPaymentNotExists = 16,
         TooManyGisgmpPayments = 17,
         NotFineDecision = 18,
         EmptyFineDecision = 19,
         HasCancel = 20,
         ProcessingCompleted = 21
     }

}
