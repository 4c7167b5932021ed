/*
 * Checks the static GISGMPHelper rules for format versions, payer identifiers and quittance
 * states, without a database.
 */
using IS.Core.Data;
using IS.DaldeNia.Core.Data;
using Xunit;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    public class GISGMPHelperTests
    {
        [Fact]
        public void VersionsComparePartByPart()
        {
            // Versions compare numerically part by part: 16 beats 9 in the second part, so 1.16.10
            // passes and 1.9.30 fails. Null passes and non-numeric text fails.
            Assert.True(GISGMPHelper.VersionCheckingForNewChangeScheme("1.16.10"));
            Assert.True(GISGMPHelper.VersionCheckingForNewChangeScheme(null));
            Assert.False(GISGMPHelper.VersionCheckingForNewChangeScheme("1.9.30"));
            Assert.False(GISGMPHelper.VersionCheckingForNewChangeScheme("версия"));
        }

        [Fact]
        public void PayerIdentifiersFollowTheVersionAndRefuseOtherForms()
        {
            // Under 2.1, a juridical identifier is 200 followed by the INN and then the KPP. A
            // 12-digit INN gives an empty string.
            Assert.Equal("2001234567890123456789", GISGMPHelper.GetJuridicalIdentifier("1234567890", "123456789", "2.1"));
            Assert.Equal("", GISGMPHelper.GetJuridicalIdentifier("123456789012", "123456789", "1.16.7"));
            // The document number appears in the identifier with its spaces removed. A number that
            // is too long or too short gives an empty string.
            Assert.Equal("12200000000077AB123456000", GISGMPHelper.GetPhysicalIdentifierDocument("77 AB 123456", 21, 0, "2.0"));
            Assert.Equal("", GISGMPHelper.GetPhysicalIdentifierDocument("1234567890123456789012", 3, 1, "1.16.7"));
            Assert.Equal("", GISGMPHelper.GetPhysicalIdentifierDocument("123", 10, 1, "1.16.7"));
        }

        [Fact]
        public void QuittanceStates()
        {
            Assert.True(GISGMPHelper.IsNotQuittanceCharge(new GISGMPChargeView { QuittanceStatusText = "Не сквитировано" }));
            Assert.False(GISGMPHelper.IsNotQuittanceCharge(new GISGMPChargeView { QuittanceStatusText = "Сквитировано" }));
            // A payment view with no quittance status counts as not quittanced. Status 1 does not,
            // and neither does status 2 while an answer is still awaited.
            Assert.True(GISGMPHelper.IsNotQuittancePayment(new GISGMPPaymentView()));
            Assert.False(GISGMPHelper.IsNotQuittancePayment(new GISGMPPaymentView { QuittanceBillStatus = 1 }));
            Assert.False(GISGMPHelper.IsNotQuittancePayment(new GISGMPPaymentView { QuittanceBillStatus = 2, IsWaitingForSmevAnswer = true }));
        }
    }
}
