namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A statement from the state portal that a charge is made for.
    /// </summary>
    public interface IEPGUStatement
    {
        string PguId { get; }
        long? Inspectorate { get; }
        string ServiceCode { get; }
        bool? IsPhysical { get; }
        string JuridicalInn { get; }
        string JuridicalKpp { get; }
        string JuridicalName { get; }
        string PhysicalSurname { get; }
        string PhysicalFirstname { get; }
        string PhysicalMiddlename { get; }
        string PhysicalIdentityDocumentNumber { get; }
        int? PhysicalIdentityDocumentType { get; }
        int? PhysicalCitizenship { get; }
        int? PhysicalPersonGroup { get; }
    }
}
