using System;
using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.DAL.GISGMP
{
    public partial class GISGMPPaymentDAO
    {
        /// <summary>
        /// Checks one loaded payment against the charge it pays and creates the person's payment
        /// document from it; returns a CheckGisgmpPaymentResult code.
        /// </summary>
        public int CheckLoadPaymentByPeriod(GISGMPCharge gisgmpCharge, GISGMPPayment gisgmpPayment, ref CheckResult checkResult)
        {
            throw new NotImplementedException();
        }
    }
}
