using System;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A status of a portal statement (Object_Id is its PguId).
    /// </summary>
    public class EPGUStatementStatus
    {
        public long Id { get; set; }
        public long? Inspector { get; set; }
        public string Object_Id { get; set; }
        public DateTime? StatusChangeDate { get; set; }
        public long? StatusCode { get; set; }
        public bool? IsSended { get; set; }
        public string PackageId { get; set; }
    }
}
