using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRMonthInterval : RecurrenceRuleBase
    {
        public int Interval;

        public RRMonthInterval(int interval)
        {
            Interval = interval;
        }

        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            //interval 0 doesn't make sense, a month every 0? what does this rule stand for?
            if (Interval == 0) return false;

            //1 means every month, 2 means every other month, etc.

            //make sure we start with the correct months
            if (((date.Month + date.Year * 12) - (patternstart.Month + patternstart.Year * 12)) % Interval == 0) return true;

            return false;
        }
    }
}
