namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A request sent over SMEV.
    /// </summary>
    public class SMEVQuestion
    {
        public long Id { get; set; }
        public string Type { get; set; }
        public long? Inspector_Id { get; set; }
    }
}
