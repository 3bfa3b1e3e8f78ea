using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRDayInterval : RecurrenceRuleBase
    {
        public int Interval;

        public RRDayInterval(int interval)
        {
            Interval = interval;
        }

        /// <summary>
        /// Counts whole days from patternstart. Dates before the start give negative remainders, so
        /// for example -3 % 2 is -1, and they only match when exactly divisible.
        /// </summary>
        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            //interval 0 doesn't make sense, a day every 0? what does this rule stand for? a weekday? why not use a weekday rule
            if (Interval == 0) return false;

            //1 means every day, 2 means every other day, etc.

            //make sure we start with the correct days
            if ((date - patternstart).Days % Interval == 0) return true;

            return false;
        }
    }
}
