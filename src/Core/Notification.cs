/*
 * A notification for an inspector or inspectorate, with its text, creation date and read flag;
 * NotificationType_Id is required.
 */
using System;

namespace IS.DaldeNia.Core.Data
{
    public class Notification
    {
        public long Id { get; set; }
        public DateTime? CreationDate { get; set; }
        public long? Inspector_Id { get; set; }
        public long? Inspectorate_Id { get; set; }
        public bool IsRead { get; set; }
        public long NotificationType_Id { get; set; }
        public string Text { get; set; }
    }
}
