namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// The value a list is filtered by.
    /// </summary>
    public class SearchItem
    {
        public string Value { get; set; }
    }
}
