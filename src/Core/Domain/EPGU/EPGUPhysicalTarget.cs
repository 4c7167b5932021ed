/*
 * GISGMPHelper compares a citizenship value with Yes to choose the country part.
 */
namespace IS.DaldeNia.Core.Data.Domain.EPGU
{
    public class EPGUPhysicalTarget
    {
        public enum isRussianCitizenship
        {
            No = 0,
            Yes = 1
        }
    }
}
