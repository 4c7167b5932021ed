using System;
using IS.DaldeNia.Core.Data;

namespace IS.Core.Data
{
    /// <summary>
    /// GIS GMP rules: gateway versions, payer identifiers, quittance states.
    /// </summary>
    public static class GISGMPHelper
    {
        public static bool VersionCheckingForNewChangeScheme(string version)
        {
            throw new NotImplementedException();
        }

        public static string GetJuridicalIdentifier(string inn, string kpp, string version)
        {
            throw new NotImplementedException();
        }

        public static string GetPhysicalIdentifierDocument(string number, int documentType, int citizenship, string version)
        {
            throw new NotImplementedException();
        }

        public static bool IsNotQuittanceCharge(GISGMPChargeView charge)
        {
            throw new NotImplementedException();
        }

        public static bool IsNotQuittancePayment(GISGMPPaymentView payment)
        {
            throw new NotImplementedException();
        }
    }
}
