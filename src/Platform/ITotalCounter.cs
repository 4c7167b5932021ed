/*
 * A contract that exposes only a read-only Count; TotalCounterBase implements it.
 */
namespace IS.DaldeNia.Platform.DAL.Common
{
    public interface ITotalCounter
    {
        int Count { get; }
    }
}
