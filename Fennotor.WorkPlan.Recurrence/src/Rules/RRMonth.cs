using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    /// <summary>
    /// The recurring month rule takes a month number between 1 and 12, where 1=january and 12=december
    /// </summary>
    public class RRMonth : RecurrenceRuleBase
    {
        public int Month;

        public RRMonth(int month)
        {
            Month = month;
        }

        /// <summary>
        /// Month is compared as is, so a value outside 1 to 12 never matches.
        /// </summary>
        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            if (date.Month == Month) return true;

            return false;
        }
    }
}
