/*
 * Returns every sent-refund history row from the vwGISGMPSentRefund view for one Person_Id, using
 * a single parameterised query.
 */
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.GISGMP
{
    public class GISGMPSentRefundViewDAO : AbstractDAO<GISGMPSentRefundView>
    {
        public GISGMPSentRefundViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public List<GISGMPSentRefundView> GetHistory(long? Person_Id)
        {
            return _unitOfWork.ExecuteQuery<GISGMPSentRefundView>(@"SELECT * FROM vwGISGMPSentRefund WHERE Person_Id = {0}", Person_Id).ToList();
        }
    }
}
