/*
 * Extends TotalCounterBase with three nullable decimal totals: billed amount, used amount and
 * refund amount.
 */
namespace IS.DaldeNia.DAL.GISGMP
{
	using IS.DaldeNia.Platform.DAL.Common;
    using IS.DaldeNia.Core.Data;

	/// <summary>
	/// Provides GISGMPChargeTotalCounter
	/// </summary>
	public class GISGMPChargeTotalCounter : TotalCounterBase
	{
        public decimal? BillTotalAmountMoney { get; set; }
        public decimal? UsedAmountMoney { get; set; }
        public decimal? RefundAmount { get; set; }
	}
}
