using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Filtering and sorting of a list by property names.
    /// </summary>
    public static class ParamQueryExtensions
    {
        /// <summary>
        /// Keeps the items whose property named by each key matches its value: as the key's type
        /// says, "numeric" equal, "date" the same day, otherwise text containing it, ignoring case.
        /// </summary>
        public static IEnumerable<T> WhereDynamic<T>(this IEnumerable<T> source, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType)
        {
            if (searchBy == null)
                return source;
            foreach (var filter in searchBy)
            {
                var property = typeof(T).GetProperty(filter.Key);
                string type = null;
                if (searchByType != null)
                    searchByType.TryGetValue(filter.Key, out type);
                var value = filter.Value.Value;
                source = source.Where(x => Matches(property.GetValue(x, null), value, type)).ToList();
            }
            return source;
        }

        private static bool Matches(object propertyValue, string value, string type)
        {
            if (propertyValue == null)
                return false;
            switch (type)
            {
                case "numeric":
                    return Convert.ToDecimal(propertyValue, CultureInfo.InvariantCulture) == decimal.Parse(value, CultureInfo.InvariantCulture);
                case "date":
                    return ((DateTime)propertyValue).Date == DateTime.Parse(value, CultureInfo.InvariantCulture).Date;
                default:
                    return propertyValue.ToString().IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// Orders by the property that sort names ("Name" or "Name DESC"); by defaultSort when
        /// sort is empty.
        /// </summary>
        public static IEnumerable<T> OrderDynamic<T>(this IEnumerable<T> source, string sort, string defaultSort)
        {
            var parts = (string.IsNullOrWhiteSpace(sort) ? defaultSort : sort).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var property = typeof(T).GetProperty(parts[0]);
            if (parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase))
                return source.OrderByDescending(x => property.GetValue(x, null));
            return source.OrderBy(x => property.GetValue(x, null));
        }
    }
}
