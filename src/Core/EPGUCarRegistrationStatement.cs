/*
 * Stored car-registration portal statement that implements IEPGUStatement. It holds the applicant
 * either in the Juridical fields or in the Physical fields, and IsPhysical tells which set
 * applies.
 */
namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A portal statement (car registration), stored.
    /// </summary>
    public class EPGUCarRegistrationStatement : IEPGUStatement
    {
        public long Id { get; set; }
        public string PguId { get; set; }
        /// <summary>
        /// The example stores the inspectorate's Code, 7, here rather than its row Id.
        /// </summary>
        public long? Inspectorate { get; set; }
        public string ServiceCode { get; set; }
        public bool? IsPhysical { get; set; }
        public string JuridicalInn { get; set; }
        public string JuridicalKpp { get; set; }
        public string JuridicalName { get; set; }
        public string PhysicalSurname { get; set; }
        public string PhysicalFirstname { get; set; }
        public string PhysicalMiddlename { get; set; }
        public string PhysicalIdentityDocumentNumber { get; set; }
        /// <summary>
        /// The example uses 3, one of the keys GISGMPHelper.DocumentCodes accepts; 3 maps to "01".
        /// </summary>
        public int? PhysicalIdentityDocumentType { get; set; }
        public int? PhysicalCitizenship { get; set; }
        public int? PhysicalPersonGroup { get; set; }
        public bool? IsTO { get; set; }
        /// <summary>
        /// Holds a charge UIN. The example fills it from SMEVAgent.GetChargeBillId before the
        /// charge row exists.
        /// </summary>
        public string Charges { get; set; }
        public string RequestId { get; set; }
        public string CustomClaimNumber { get; set; }
        public bool? NotFromPortal { get; set; }
        public int? TypePGU { get; set; }
    }
}
