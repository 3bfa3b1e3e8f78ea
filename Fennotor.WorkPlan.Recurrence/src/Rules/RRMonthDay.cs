/*
 * Matches candidates whose day of month equals Day. Day 31 matches nothing in shorter months, and
 * 0 or values above 31 match nothing.
 */
using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRMonthDay : RecurrenceRuleBase
    {
        public int Day;

        public RRMonthDay(int day)
        {
            Day = day;
        }

        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            if (date.Day == Day) return true;

            return false;
        }
    }
}
