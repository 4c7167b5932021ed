/*
 * Notifications get only the inherited AbstractDAO create, read and delete operations.
 */
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
    public class NotificationDAO : AbstractDAO<Notification>
    {
        public NotificationDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
    }
}
