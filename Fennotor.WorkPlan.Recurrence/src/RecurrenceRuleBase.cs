/*
 * The base for rules. A subclass overrides Match for per-day tests, or _GenerateOccurrences for
 * rules that need the whole candidate list. GenerateOccurrences then narrows the base result: it
 * keeps only dates also produced by at least one IntersectRules member, then removes dates
 * produced by any ExceptRules member. Every nested rule sees the same candidates. Calling Match on
 * the base class itself throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Fennotor.WorkPlan.Recurrence.Collections;

namespace Fennotor.WorkPlan.Recurrence
{
    public class RecurrenceRuleBase : IRecurrenceRule
    {
        #region IRecurrenceRule Members

        public RecurrenceRuleCollection IntersectRules { get; set; }

        public RecurrenceRuleCollection ExceptRules { get; set; }

        public RecurrenceRuleBase()
        {
            IntersectRules = new RecurrenceRuleCollection();
            ExceptRules = new RecurrenceRuleCollection();
        }

        public virtual bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            throw new NotSupportedException(); //each rule class should override this function
        }

        protected virtual IEnumerable<DateTime> _GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates)
        {
            return (from x in dates where Match(patternstart, dtr, x) select x).ToArray();
        }

        public IEnumerable<DateTime> GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates)
        {
            // Materialized once, so the base rule and every nested rule enumerate the same
            // candidates and a lazy source is not rerun.
            DateTime[] _dates = dates.ToArray();

            //generate occurrences that match the basic rule
            IEnumerable<DateTime> _dateOccurrences = _GenerateOccurrences(patternstart, dtr, _dates);
            //if there are any rules in the intersect collection, intersect the occurrences
            if (IntersectRules.Count > 0)
            {
                // Intersecting with a union keeps a date when any intersect rule also produces it.
                // For example, base dates {Mon, Tue, Wed} with intersect outputs {Tue} and {Wed,
                // Thu} leave {Tue, Wed}.
                IEnumerable<DateTime> IntersectDates = new List<DateTime>();

                foreach (IRecurrenceRule rr in IntersectRules)
                    IntersectDates = IntersectDates.Union(rr.GenerateOccurrences(patternstart, dtr, _dates));

                _dateOccurrences = _dateOccurrences.Intersect(IntersectDates);
            }
            //if there are any rules in the except collection, create list of exceptions
            if (ExceptRules.Count > 0)
            {
                IEnumerable<DateTime> Exceptions = new List<DateTime>();

                foreach (IRecurrenceRule rr in ExceptRules)
                    Exceptions = Exceptions.Union(rr.GenerateOccurrences(patternstart, dtr, _dates));

                // Intersect and Except both return distinct dates, and the result stays lazy until
                // the caller enumerates it.
                _dateOccurrences = _dateOccurrences.Except(Exceptions);
            }

            return _dateOccurrences;
        }

        #endregion
    }
}
