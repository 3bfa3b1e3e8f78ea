/*
 * Holds a span between two DateTime values and provides inclusive containment and overlap tests
 * for it.
 */
using System;

namespace Fennotor.WorkPlan.Budget
{
    public struct DateTimeRange
    {
        public readonly DateTime Start;
        public readonly DateTime End;

        public DateTimeRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }
    }

    public static class DateTimeRangeExtensions
    {
        public static bool Contains(this DateTimeRange range, DateTimeRange otherRange)
        {
            // Both ends are inclusive, so a range contains itself.
            return otherRange.Start >= range.Start && otherRange.End <= range.End;
        }

        /// <summary>
        /// Ranges overlap when either end of the other range lies inside this one, or when the
        /// other range covers this one entirely; touching ends count, so [1,5] and [5,9] intersect
        /// because 5 &gt;= 1 and 5 &lt;= 5.
        /// </summary>
        public static bool Intersects(this DateTimeRange range, DateTimeRange otherRange)
        {
            if (otherRange.Start >= range.Start && otherRange.Start <= range.End)
            {
                return true;
            }

            if (otherRange.End <= range.End && otherRange.End >= range.Start)
            {
                return true;
            }

            if (otherRange.Start <= range.Start && otherRange.End >= range.End)
            {
                return true;
            }

            return false;
        }
    }
}
