using System;

using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRWeekInterval : RecurrenceRuleBase
    {
        public int Interval;

        public RRWeekInterval(int interval)
        {
            Interval = interval;
        }

        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            //interval 0 doesn't make sense, a week every 0? what does this rule stand for? 
            if (Interval == 0) return false;

            //1 means every week, 2 means every other week, etc.

            //a week is defined as a week that begins (inclusive) on a Monday and ends (inclusive) on a Sunday.
            if (((date - patternstart.DateByDayOfWeek(DayOfWeek.Monday)).Days / 7) % Interval == 0) return true;

            return false;
        }
    }
}
