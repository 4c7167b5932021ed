namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A kind of portal statement status; Id is its status code.
    /// </summary>
    public class EPGUStatementStatusType
    {
        public long Id { get; set; }
        public string Name { get; set; }

        public static class EPGUStatementStatusTypes
        {
            public const long WaitForPaymentPGU = 8;
        }
    }
}
