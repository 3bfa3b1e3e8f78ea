/*
 * Combines rules by union: a date matches when any member matches, and the occurrences are all
 * members' outputs joined together. Like DateCollection, it takes no nested intersect or except
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Recurrence.Collections
{
    public class RecurrenceRuleCollection : List<IRecurrenceRule>, IRecurrenceRule
    {
        #region IRecurrenceRule Members

        public RecurrenceRuleCollection IntersectRules { get { return null; } set { } }

        public RecurrenceRuleCollection ExceptRules { get { return null; } set { } }

        public bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            foreach (IRecurrenceRule rr in this)
                if (rr.Match(patternstart, dtr, date)) return true;

            return false;
        }
        public IEnumerable<DateTime> GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates)
        {
            // Outputs are concatenated, not de-duplicated, so a date produced by two members
            // appears twice. Callers such as RecurrencePattern and RecurrenceRuleBase fold the
            // result in with Union.
            return from rr in this from d in rr.GenerateOccurrences(patternstart, dtr, dates) select d;
        }
        #endregion
    }
}
