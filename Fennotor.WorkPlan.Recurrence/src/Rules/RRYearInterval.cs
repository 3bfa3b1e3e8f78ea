using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRYearInterval : RecurrenceRuleBase
    {
        public int Interval;

        public RRYearInterval(int interval)
        {
            Interval = interval;
        }

        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            //interval 0 doesn't make sense, a year every 0? what does this rule stand for?
            //1 means every year, 2 means every other year, etc. 
            if (Interval == 0) return false;

            //make sure we start with the correct years
            if ((date.Year - patternstart.Year) % Interval == 0) return true;

            return false;
        }
    }
}
