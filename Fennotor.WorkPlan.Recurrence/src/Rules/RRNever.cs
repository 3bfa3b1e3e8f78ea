/*
 * Rejects every date. As an intersect rule it adds nothing to the union, but it still makes the
 * intersect collection non-empty.
 */
using System;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    public class RRNever : RecurrenceRuleBase
    {
        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            return false;
        }
    }
}
