/*
 * A person's payment document. UnitOfWork maps it to PaymentDocumentSet in place of the default
 * KnownPaymentSet. The GIS GMP bank identity and payment id, taken together with Person_Id, let
 * KnownPaymentDAO.IsExistsEqualGISGMPPayment find a payment that is already recorded for a person.
 */
using System;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A payment document of a person (table PaymentDocumentSet).
    /// </summary>
    public class KnownPayment
    {
        public long Id { get; set; }
        public string GISGMPBankIdentity { get; set; }
        public string GISGMPPaymentId { get; set; }
        public Inspectorate Inspectorate { get; set; }
        public string KBK { get; set; }
        public decimal? MoneySum { get; set; }
        public string Number { get; set; }
        public OKATO OKATO { get; set; }
        public DateTime? PaymentDate { get; set; }
        public DateTime? PresentationDate { get; set; }
        public PaymentDocumentType PaymentDocumentType { get; set; }
        public long? Person_Id { get; set; }
        public string Purpose { get; set; }
        public bool IsClosed { get; set; }
        public long? PaymentGroup_Id { get; set; }
    }
}
