/*
 * Named notification type ids for the values of Notification.NotificationType_Id.
 */
namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    public static class NotificationTypeConst
    {
        public const long NotificationInformation = 1;
    }
}
