/*
 * Extends TotalCounterBase with two nullable decimal totals, a balance and a refund amount, for
 * quittance lists.
 */
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
   public class GISGMPQuittanceTotalCounter: TotalCounterBase
    {
        /// <summary>
        /// Баланс
        /// </summary>
        public decimal? BalanceText { get; set; }

        /// <summary>
        /// Возврат
        /// </summary>
        public decimal? RefundAmount { get; set; }
    }
}
