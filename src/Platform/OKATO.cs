namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// An OKTMO (OKATO) code of an inspectorate.
    /// </summary>
    public class OKATO
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public bool IsActive { get; set; }
        public bool IsDefault { get; set; }
        public long? Inspectorate_Id { get; set; }
    }
}
