namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A kind of payment; Price in roubles.
    /// </summary>
    public class PaidActionType
    {
        public long Id { get; set; }
        public string Fullname { get; set; }
        public string KBK { get; set; }
        public long? PaymentGroup_Id { get; set; }
        public decimal? Price { get; set; }
    }
}
