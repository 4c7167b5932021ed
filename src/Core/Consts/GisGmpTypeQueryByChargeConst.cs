namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Kinds of a request of quittances by a charge.
    /// </summary>
    public static class GisGmpTypeQueryByChargeConst
    {
        public const string Epgu = "EPGU";
    }
}
