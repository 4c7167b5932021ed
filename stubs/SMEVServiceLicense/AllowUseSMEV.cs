// Stand-in for the licence module that tells which regions may use the portal exchange over
// SMEV. A licence server stand-in always refuses: ListAllowPortal is empty and nothing fills it.
using System.Collections.Generic;

namespace SMEVServiceLicense
{
    public static class AllowUseSMEV
    {
        public enum IsDonotUseDiscount
        {
            No = 0,
            Yes = 1
        }

        public class PortalLicense
        {
            public IsDonotUseDiscount IsDonotUseDiscount { get; private set; }
        }

        public static IReadOnlyDictionary<byte, PortalLicense> ListAllowPortal { get; } = new Dictionary<byte, PortalLicense>();
    }
}
