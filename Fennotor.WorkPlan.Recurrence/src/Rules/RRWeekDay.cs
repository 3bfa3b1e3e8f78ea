/*
 * Matches candidates falling on the given day of the week; the pattern start and range play no
 * part.
 */
using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRWeekDay : RecurrenceRuleBase
    {
        public DayOfWeek Day;

        public RRWeekDay(DayOfWeek day)
        {
            Day = day;
        }

        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            if (date.DayOfWeek == Day) return true;

            return false;
        }
    }
}
