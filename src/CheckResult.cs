/*
 * Holds four nullable integers, pairing already-existing and created values for GISGMP payments
 * and for payments.
 */
namespace IS.DaldeNia.DAL.GISGMP
{
    public class CheckResult
    {
        public int? AlreadyExistsGisgmpPayment { get; set; }

        public int? CreatedGisgmpPayment { get; set; }

        public int? AlreadyExistsPayment { get; set; }

        public int? CreatedPayment { get; set; }
    }
}
