/*
 * Describes a full pattern: explicit and excluded dates, inclusion and exclusion rules, a validity
 * window and an occurrence limit. It also has methods that generate occurrences over the window or
 * a given range, and one that computes an end date. In RecurrencePattern, a negative limit falls
 * back to OccurrenceLimit.
 */
using System;
using System.Collections.Generic;

using Fennotor.WorkPlan.Recurrence.Collections;

namespace Fennotor.WorkPlan.Recurrence.Interfaces
{
    public interface IRecurrencePattern
    {
        DateCollection Dates { get; set; }
        DateCollection ExceptDates { get; set; }
        RecurrenceRuleCollection Rules { get; set; }
        RecurrenceRuleCollection ExceptRules { get; set; }

        RecurrenceRange Range { get; set; }
        DateTime DateStart { get; set; }
        DateTime DateEnd { get; set; }
        int OccurrenceLimit { get; set; }
        IEnumerable<DateTime> GenerateOccurrences(int limit = -1);
        IEnumerable<DateTime> GenerateOccurrences(DateTime datestart, DateTime dateend, int limit = -1);
        IEnumerable<DateTime> GenerateOccurrences(DateTimeRange dtr, int limit = -1);
        DateTime CalculateEndDate();
    }
}
