using System.Linq;
using IS.DaldeNia.DAL.Common;

namespace IS.DaldeNia.DAL.EPGU.Helper
{
    public static class EPGUHelper
    {
        /// <summary>
        /// The name of the operation that a portal service code stands for.
        /// </summary>
        public static string GetOperationTypeName(string serviceCode)
        {
            using (var uow = new UnitOfWork(false))
            {
                return uow.ExecuteQuery<string>("SELECT OperationTypeName FROM EPGUServiceSet WHERE ServiceCode = {0}", serviceCode).FirstOrDefault();
            }
        }
    }
}
