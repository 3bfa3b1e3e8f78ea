/*
 * Holds explicit dates as a rule, so a pattern can combine them with dates produced by other
 * rules. Matching compares only the calendar day and ignores the time. Both nested-rule properties
 * read null and discard any assignment, so nested rules cannot be attached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Recurrence.Collections
{
    public class DateCollection : List<DateTime>, IRecurrenceRule
    {
        #region IRecurrenceRule Members

        public RecurrenceRuleCollection IntersectRules { get { return null; } set { } }

        public RecurrenceRuleCollection ExceptRules { get { return null; } set { } }

        public bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            foreach (DateTime d in this)
                if (d.Date == date.Date) return true;

            return false;
        }
        public IEnumerable<DateTime> GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates)
        {
            // Ignores the candidate dates and returns every stored date, because each stored date
            // matches itself. Duplicates are kept and nothing is clipped to dtr.
            return (from x in this where Match(patternstart, dtr, x) select x).ToArray();
        }

        #endregion
    }
}
