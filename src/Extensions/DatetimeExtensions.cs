/*
 * Date helpers fixed to the Danish culture. They give short date and short time strings, empty for
 * null, and also build dates for a given day of the month, the next weekday and 1 January of a
 * year.
 */
using System;
using System.Globalization;

namespace CustomerShop.Domain.Extensions
{
    public static class DatetimeExtensions
    {
        private static CultureInfo cultureInfo = new CultureInfo("DA-dk");

        public static string StyleDate(this DateTime source)
        {
            return source.ToString("d",cultureInfo);
        }

        public static string StyleDate(this DateTime? source)
        {
            if (!source.HasValue)
                return string.Empty;
            return source.Value.StyleDate();
        }

        public static string StyleTime(this DateTime? source)
        {
            if (!source.HasValue)
                return string.Empty;
            return source.Value.ToString("t",cultureInfo);
        }

        public static DateTime SetDay(this DateTime source, int day)
        {
            // Throws ArgumentOutOfRangeException when the day does not exist in that month, such
            // as 31 in a 30-day month. Milliseconds are dropped.
            return new DateTime(source.Year, source.Month, day, source.Hour, source.Minute, source.Second, source.Kind);
        }

        public static DateTime FirstWeekday(this DateTime source)
        {
            // Saturday moves two days to Monday and Sunday moves one. Weekdays come back
            // unchanged, and holidays are not considered.
            while (source.DayOfWeek == DayOfWeek.Saturday || source.DayOfWeek == DayOfWeek.Sunday)
                source = source.AddDays(1);
            return source;
        }

        public static DateTime FirstDay(this int source)
        {
            // Returns midnight with DateTimeKind.Unspecified.
            return new DateTime(source, 1, 1);
        }
    }
}
