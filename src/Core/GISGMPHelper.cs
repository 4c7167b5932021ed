using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Domain.EPGU;

namespace IS.Core.Data
{
    /// <summary>
    /// GIS GMP rules: gateway versions, payer identifiers, quittance states.
    /// </summary>
    public static class GISGMPHelper
    {
        /// <summary>
        /// GIS GMP codes of the identity documents allowed in a payer identifier, by the
        /// project's document-type codes.
        /// </summary>
        private static readonly Dictionary<int, string> DocumentCodes = new Dictionary<int, string>
        {
            { 3, "01" }, { 22, "03" }, { 24, "06" }, { 7, "07" }, { 14, "08" }, { 5, "09" }, { 12, "10" }, { 11, "11" }, { 21, "22" }
        };

        /// <summary>
        /// The dotted numbers of a version; "0", empty or null count as 1.16.7; null when the
        /// text is not a version.
        /// </summary>
        private static int[] ParseVersion(string version)
        {
            if (string.IsNullOrEmpty(version) || version == "0")
                version = "1.16.7";
            var parts = version.Split('.');
            var numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i], out numbers[i]))
                    return null;
            return numbers;
        }

        private static bool IsAtLeast(string version, params int[] minimum)
        {
            var numbers = ParseVersion(version);
            if (numbers == null)
                return false;
            for (int i = 0; i < minimum.Length; i++)
            {
                var part = i < numbers.Length ? numbers[i] : 0;
                if (part != minimum[i])
                    return part > minimum[i];
            }
            return true;
        }

        /// <summary>
        /// Whether the gateway version takes the change-status scheme of 1.16.7 and later.
        /// </summary>
        public static bool VersionCheckingForNewChangeScheme(string version)
        {
            return IsAtLeast(version, 1, 16, 7);
        }

        /// <summary>
        /// The payer identifier of a legal entity; "" for an INN or KPP of another form.
        /// </summary>
        public static string GetJuridicalIdentifier(string inn, string kpp, string version)
        {
            if (inn == null || inn.Length != 10 || !inn.All(char.IsDigit) || kpp == null || kpp.Length != 9)
                return string.Empty;
            return (IsAtLeast(version, 2, 0) ? "200" : "2") + inn + kpp;
        }

        /// <summary>
        /// The payer identifier of an individual by an identity document; "" for a kind of
        /// document that is not allowed or a number too long.
        /// </summary>
        public static string GetPhysicalIdentifierDocument(string number, int documentType, int citizenship, string version)
        {
            string code;
            if (number == null || !DocumentCodes.TryGetValue(documentType, out code))
                return string.Empty;
            var width = IsAtLeast(version, 2, 0) ? 19 : 20;
            number = number.Replace(" ", string.Empty);
            if (number.Length > width)
                return string.Empty;
            var country = citizenship == (int)EPGUPhysicalTarget.isRussianCitizenship.Yes ? "643" : "000";
            return "1" + code + number.PadLeft(width, '0') + country;
        }

        /// <summary>
        /// Whether the charge is neither quittanced nor waiting for an answer.
        /// </summary>
        public static bool IsNotQuittanceCharge(GISGMPChargeView charge)
        {
            return charge.QuittanceStatusText != "Сквитировано" && charge.QuittanceStatusText != "Сквитировано с отсутствующим в системе платежом";
        }

        /// <summary>
        /// Whether the payment is neither quittanced nor waiting for an answer of the exchange.
        /// </summary>
        public static bool IsNotQuittancePayment(GISGMPPaymentView payment)
        {
            return (payment.QuittanceBillStatus == 2 || payment.QuittanceBillStatus == null) && payment.IsWaitingForSmevAnswer != true;
        }
    }
}
