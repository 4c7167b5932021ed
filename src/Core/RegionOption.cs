/*
 * A region-wide setting read by RegionOptionDAO.Get, where the option number is the row's Id;
 * RegionOptions names the numbers in use, for example VERSION_APP_GISGMP = 66.
 */
namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A region-wide option; Id is its number.
    /// </summary>
    public class RegionOption
    {
        public long Id { get; set; }
        public string ValueData { get; set; }

        public static class RegionOptions
        {
            public const int VERSION_APP_GISGMP = 66;
            public const int FILIAL_FIELD = 67;
            public const int CorrespondentAccount = 68;
            public const int PpRgnMoAsyncUrl = 69;
            public const int UrlZIPIDGISGMP = 76;
            public const int InspectorForEditingStatementStatus = 201;
        }
    }
}
