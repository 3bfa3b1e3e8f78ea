/*
 * Keeps every Interval-th candidate by position, starting with the first, whatever the dates
 * themselves are.
 */
using System;
using System.Collections.Generic;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    //i.e.: select every third day
    public class RROccurrenceInterval : RecurrenceRuleBase
    {
        public int Interval;

        public RROccurrenceInterval(int interval)
        {
            Interval = interval;
        }

        /// <summary>
        /// With Interval 3 and candidates d0 to d6, positions 0, 3 and 6 are yielded. Interval 0
        /// makes the modulo throw when the result is enumerated.
        /// </summary>
        protected override IEnumerable<DateTime> _GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates)
        {
            int i = 0;

            foreach (DateTime d in dates)
            {
                if (i % Interval == 0) yield return d;

                i++;
            }
        }
    }
}
