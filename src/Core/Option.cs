namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// An option of an inspectorate, by its number.
    /// </summary>
    public class Option
    {
        public long Id { get; set; }
        public long Inspectorate_Id { get; set; }
        public int Number { get; set; }
        public string ValueData { get; set; }
    }
}
