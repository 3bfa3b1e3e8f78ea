using System;
using System.Globalization;

namespace Fennotor.WorkPlan.Common.Extensions
{
    /// <summary>
    /// Weeks begin on Monday and end on Sunday; weekday numbers run from 1 (Monday) to 7 (Sunday).
    /// </summary>
    public static class DateTimeExtensions
    {
        public static int ToNumber(this DayOfWeek day)
        {
            return day == DayOfWeek.Sunday ? 7 : (int)day;
        }

        /// <summary>
        /// The day's name in the current culture, first letter upper case.
        /// </summary>
        public static string GetName(this DayOfWeek day)
        {
            string name = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day);
            return name.Substring(0, 1).ToUpper() + name.Substring(1);
        }

        /// <summary>
        /// The given weekday of the date's week, keeping the time of day.
        /// </summary>
        public static DateTime DateByDayOfWeek(this DateTime date, DayOfWeek day)
        {
            return date.AddDays(day.ToNumber() - date.DayOfWeek.ToNumber());
        }

        /// <summary>
        /// dayNumber: 1 = Monday ... 7 = Sunday.
        /// </summary>
        public static DateTime DateByDayOfWeek(this DateTime date, int dayNumber)
        {
            return date.AddDays(dayNumber - date.DayOfWeek.ToNumber());
        }

        /// <summary>
        /// The ISO 8601 week number: week 1 is the week that holds the year's first Thursday.
        /// </summary>
        public static int GetWeekNumber(this DateTime date)
        {
            return (date.DateByDayOfWeek(DayOfWeek.Thursday).DayOfYear - 1) / 7 + 1;
        }

        /// <summary>
        /// The time of day, to the second, on the 1899-12-30 base date under which times are stored.
        /// </summary>
        public static DateTime ToSqlTime(this DateTime time)
        {
            return new DateTime(1899, 12, 30, time.Hour, time.Minute, time.Second);
        }
    }
}
