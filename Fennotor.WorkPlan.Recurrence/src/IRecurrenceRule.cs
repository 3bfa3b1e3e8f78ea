/*
 * The contract every rule and rule collection implements: test one date, or filter candidate dates
 * into occurrences, with nested intersect and except rule collections.
 */
using System;
using System.Collections.Generic;

using Fennotor.WorkPlan.Recurrence.Collections;

namespace Fennotor.WorkPlan.Recurrence
{
    public interface IRecurrenceRule
    {
        RecurrenceRuleCollection IntersectRules { get; set; }
        RecurrenceRuleCollection ExceptRules { get; set; }
        bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date);
        IEnumerable<DateTime> GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates);
    }
}
