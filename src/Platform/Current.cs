using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.Platform.Common
{
    /// <summary>
    /// The signed-in session: the region, the inspector and the inspectorate.
    /// </summary>
    public static class Current
    {
        public static byte RegionCode { get; set; }

        public static Inspector Inspector { get; set; }

        public static long? Inspector_Id { get; set; }

        public static Inspectorate Inspectorate { get; set; }

        public static long Inspectorate_Id { get; set; }

        public static string InspectorateCode { get; set; }
    }
}
