/*
 * Finds KBK rows by their code.
 */
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Payment
{
    public class KbkDAO : AbstractDAO<KBK>
    {
        public KbkDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public KBK GetKBKOnCode(string code)
        {
            // Include loads PaymentGroup in the same query; proxies are turned off in
            // UnitOfWorkBase, so without it PaymentGroup would stay null.
            return DbSet.Include(x => x.PaymentGroup).FirstOrDefault(x => x.Code == code);
        }
    }
}
