/*
 * Selects the Nth given weekday of each month, such as the second Tuesday. It walks every day from
 * the first of the pattern-start month to the last day of the range's end month, counting that
 * weekday per month. It then keeps only the results that are also among the candidate dates.
 * Number 0 returns nothing; a negative Number or one above 5 never matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRMonthWeekdayOccurrenceNumber : RecurrenceRuleBase
    {
        public int Number;
        public DayOfWeek WeekDay;

        public RRMonthWeekdayOccurrenceNumber(int number, DayOfWeek weekday)
        {
            Number = number;
            WeekDay = weekday;
        }

        protected override IEnumerable<DateTime> _GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates)
        {
            List<DateTime> datesoccur = new List<DateTime>();

            if (Number == 0) return datesoccur.ToArray();

            /* we want all days of a range
             * count the days of the weekday
             * if day of month = number
             * add to datesoccur
             */

            DateTime ds = new DateTime(patternstart.Year, patternstart.Month, 1);
            // Counting starts at the pattern-start month rather than the range start, so the count
            // within a month is right even when the range begins mid-month.
            DateTime de = new DateTime(dtr.End.Year, dtr.End.Month, DateTime.DaysInMonth(dtr.End.Year, dtr.End.Month));

            DateTimeRange dtr_new = new DateTimeRange(ds, de);

            // curmonth 0 never equals a real month, so the first day always resets the counter.
            int curmonth = 0;
            int no = 0;

            foreach (DateTime d in dtr_new.GetSequence())
            {
                // Consecutive days change month at every boundary, so comparing only the month is
                // enough. For example, January 31 then February 1 resets no to 0.
                if (d.Month != curmonth)
                {
                    curmonth = d.Month;
                    no = 0;
                }

                if (d.DayOfWeek == WeekDay)
                {
                    no++;

                    if (no == Number)
                        datesoccur.Add(d);
                }
            }
            // Generated dates fall at midnight and Intersect compares full DateTime values, so
            // only candidates at midnight survive.
            return datesoccur.Intersect(dates).ToArray();
        }
    }
}
