using IS.DaldeNia.Core.Data;

namespace IS.DaldeNia.Platform.Common
{
    /// <summary>
    /// The signed-in session: the region, the inspector and the inspectorate.
    /// </summary>
    public static class Current
    {
        public static byte RegionCode { get; set; }

        private static Inspector inspector;
        private static Inspectorate inspectorate;

        /// <summary>
        /// The signed-in inspector; setting it sets Inspector_Id too.
        /// </summary>
        public static Inspector Inspector
        {
            get { return inspector; }
            set { inspector = value; Inspector_Id = value?.Id; }
        }

        public static long? Inspector_Id { get; set; }

        /// <summary>
        /// The signed-in inspectorate; setting it sets Inspectorate_Id too.
        /// </summary>
        public static Inspectorate Inspectorate
        {
            get { return inspectorate; }
            set { inspectorate = value; Inspectorate_Id = value?.Id ?? 0; }
        }

        public static long Inspectorate_Id { get; set; }

        public static string InspectorateCode { get; set; }
    }
}
