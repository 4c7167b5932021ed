/*
 * Returns the send history of one bill from the vwGISGMPSentCharge view. The query text is built
 * with the bill ID filled in, then executed with no separate parameters.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPSentChargeViewDAO : AbstractDAO<GISGMPSentChargeView>
    {
        public GISGMPSentChargeViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<GISGMPSentChargeView> GetHistory(string billSupplierBillID)
        {
            // Null, empty or whitespace-only IDs return an empty list without querying the
            // database.
            if (string.IsNullOrWhiteSpace(billSupplierBillID))
            {
                return new List<GISGMPSentChargeView>();
            }

            return _unitOfWork.ExecuteQuery<GISGMPSentChargeView>(GetHistoryQuery(billSupplierBillID)).ToList();
        }

        protected string GetHistoryQuery(string billSupplierBillID)
        {
            // BuildQueryString fills {0} with the bill ID, producing the finished SQL text used by
            // GetHistory.
            return _unitOfWork.BuildQueryString(@"SELECT * FROM vwGISGMPSentCharge WHERE BillSupplierBillID = {0}", billSupplierBillID);
        }
    }
}
