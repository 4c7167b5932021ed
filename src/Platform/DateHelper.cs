/*
 * Date extensions that give the first and last moments of a day.
 */
using System;

namespace IS.DaldeNia.Platform.Common
{
    public static class DateHelper
    {
        public static DateTime StartOfDay(this DateTime date)
        {
            return date.Date;
        }

        public static DateTime EndOfDay(this DateTime date)
        {
            // For any time on a day d, this gives d at 23:59:59.9999999, the last tick before the
            // next midnight.
            return date.Date.AddDays(1).AddTicks(-1);
        }
    }
}
