namespace IS.DaldeNia.DAL.Constants
{
    /// <summary>
    /// Groups of individuals.
    /// </summary>
    public static class PhysicalPersonTypeConsts
    {
        public const int IP = 2;
    }
}
