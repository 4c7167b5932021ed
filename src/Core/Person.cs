/*
 * A payer whose optional Inspectorate navigation is bound by UnitOfWork to the Inspectorate_Id
 * foreign key, so both describe one link.
 */
namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A payer.
    /// </summary>
    public class Person
    {
        public long Id { get; set; }
        public long? Number { get; set; }
        public long? Inspectorate_Id { get; set; }
        public Inspectorate Inspectorate { get; set; }
        public ActivityType ActivityType { get; set; }
    }
}
