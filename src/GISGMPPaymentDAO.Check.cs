/*
 * Each guard returns its own code before anything is written, in a fixed order; only when the
 * charge, payment, person number, KBK and amount all agree is the document created and the outcome
 * recorded.
 */
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.GISGMP
{
    public partial class GISGMPPaymentDAO
    {
        /// <summary>
        /// Checks one loaded payment against the charge it pays and creates the person's payment
        /// document from it; returns a CheckGisgmpPaymentResult code. The counts of checkResult
        /// are set anew by each call; a count left unset stays null.
        /// </summary>
        public int CheckLoadPaymentByPeriod(GISGMPCharge gisgmpCharge, GISGMPPayment gisgmpPayment, ref CheckResult checkResult)
        {
            checkResult = new CheckResult();
            if (gisgmpCharge == null)
                return (int)CheckGisgmpPaymentResult.NoGisgmpCharge;
            if (gisgmpPayment == null)
                return (int)CheckGisgmpPaymentResult.NoGisgmpPaymentFound;
            if (gisgmpCharge.ChangeStatus == "3")
                return (int)CheckGisgmpPaymentResult.HasCancel;

            // Find is skipped for a null Person_Id, and a person without a Number is rejected,
            // because the number is passed on as a non-null long.
            var person = gisgmpCharge.Person_Id == null ? null : _unitOfWork.DbSet<Person>().Find(gisgmpCharge.Person_Id);
            if (person == null || person.Number == null)
                return (int)CheckGisgmpPaymentResult.NoPersonOrNoPersonNumberGisgmpPaymentExists;
            if (gisgmpPayment.KBK != gisgmpCharge.KBK)
                return (int)CheckGisgmpPaymentResult.KbkMismatchGisGmpPaymentExists;
            if (gisgmpPayment.PaymentTypeAmount != gisgmpCharge.BillTotalAmount)
                return (int)CheckGisgmpPaymentResult.SumsMismatchGisgmpPaymentExists;

            long paymentDocumentId = 0;
            // Payer identifiers of individuals start with "1", as
            // GISGMPHelper.GetPhysicalIdentifierDocument builds them; a null identifier counts as
            // not an individual.
            var isPhysicalPerson = gisgmpCharge.UnifiedPayerIdentifier != null && gisgmpCharge.UnifiedPayerIdentifier.StartsWith("1");
            var result = CreatePaymentDocumentByGisGmpPayment(gisgmpPayment, isPhysicalPerson, person.Id, person.Number.Value, ref paymentDocumentId, gisgmpCharge.Inspectorate_Id);
            // At most one of the next two counts is 1; both are 0 for any other result.
            checkResult.AlreadyExistsGisgmpPayment = 1;
            checkResult.CreatedPayment = result == PaymentsAddSuccess ? 1 : 0;
            checkResult.AlreadyExistsPayment = result == PaymentsExist ? 1 : 0;
            return (int)CheckGisgmpPaymentResult.ProcessingCompleted;
        }
    }
}
