/*
 * A projection of a person that carries only its Id.
 */
namespace IS.DaldeNia.Core.Data
{
    public class PersonView
    {
        public long Id { get; set; }
    }
}
