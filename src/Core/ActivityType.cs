/*
 * An entity that holds only its Id key.
 */
namespace IS.DaldeNia.Core.Data
{
    public class ActivityType
    {
        public long Id { get; set; }
    }
}
