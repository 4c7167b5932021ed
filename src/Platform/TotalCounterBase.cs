/*
 * A plain ITotalCounter whose Count the caller can also set.
 */
namespace IS.DaldeNia.Platform.DAL.Common
{
    public class TotalCounterBase : ITotalCounter
    {
        public int Count { get; set; }
    }
}
