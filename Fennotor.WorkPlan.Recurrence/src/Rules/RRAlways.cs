/*
 * Accepts every candidate date, so its output is exactly the candidates, narrowed only by any
 * nested rules.
 */
using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRAlways : RecurrenceRuleBase
    {
        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            return true;
        }
    }
}
