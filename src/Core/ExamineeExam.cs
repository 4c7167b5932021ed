namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// An exam record; GISGMPChargeUIN is the UIN of its charge.
    /// </summary>
    public class ExamineeExam
    {
        public long Id { get; set; }
        public string GISGMPChargeUIN { get; set; }
    }
}
