/*
 * Adds a nullable decimal payment total to the counts carried by TotalCounterBase.
 */
using IS.DaldeNia.Platform.DAL.Common;


namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPPaymentTotalCounter : TotalCounterBase
    {
        /// <summary>
        /// Сумма по платежам
        /// </summary>
        public decimal? PaymentTypeAmountText { get; set; }

    }
}
