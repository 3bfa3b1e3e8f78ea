using System;
using System.Collections.Generic;
using System.Linq;

using Fennotor.WorkPlan.Recurrence.Collections;
using Fennotor.WorkPlan.Recurrence.Interfaces;

namespace Fennotor.WorkPlan.Recurrence
{
    /// <summary>
    /// Combines explicit dates and rules, takes away the excepted dates and rules, and clips the
    /// result to DateStart and DateEnd and to an optional count.
    /// </summary>
    public class RecurrencePattern : IRecurrencePattern
    {
        #region IRecurrencePattern Members

        /// <summary>
        /// dates of occurrences
        /// </summary>
        public DateCollection Dates { get; set; }

        /// <summary>
        /// dates not to have an occurence
        /// </summary>
        public DateCollection ExceptDates { get; set; }

        /// <summary>
        /// rules of occurrence
        /// </summary>
        public RecurrenceRuleCollection Rules { get; set; }

        /// <summary>
        /// rules for exceptions
        /// </summary>
        public RecurrenceRuleCollection ExceptRules { get; set; }


        /// <summary>
        /// range of validity for pattern
        /// </summary>
        public RecurrenceRange Range { get; set; }

        /// <summary>
        /// start date as range of validity
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// end date as range of validity
        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// occurrence limit for calculating an end date
        /// </summary>
        public int OccurrenceLimit { get; set; }

        /// <summary>
        /// The defaults, MinValue to MaxValue with a limit of -1, mean the pattern has no bounds.
        /// </summary>
        public RecurrencePattern()
        {
            Dates = new DateCollection();
            ExceptDates = new DateCollection();
            Rules = new RecurrenceRuleCollection();
            ExceptRules = new RecurrenceRuleCollection();

            Range = RecurrenceRange.None;
            DateStart = DateTime.MinValue;
            DateEnd = DateTime.MaxValue;
            OccurrenceLimit = -1;
        }

        public IEnumerable<DateTime> GenerateOccurrences(int limit = -1)
        {
            return GenerateOccurrences(new DateTimeRange(DateStart, DateEnd), limit);
        }
        public IEnumerable<DateTime> GenerateOccurrences(DateTime datestart, DateTime dateend, int limit = -1)
        {
            return GenerateOccurrences(new DateTimeRange(datestart, dateend), limit);
        }
        /// <summary>
        /// The range used is the overlap of dtr and the pattern's own bounds. If they do not
        /// overlap, the result is empty.
        /// </summary>
        public IEnumerable<DateTime> GenerateOccurrences(DateTimeRange dtr, int limit = -1)
        {
            //the daterange to be calculated
            DateTime dateStart = dtr.Start > DateStart ? dtr.Start : DateStart;
            DateTime dateEnd = dtr.End < DateEnd ? dtr.End : DateEnd;

            DateTimeRange dtr_cal = new DateTimeRange(dateStart, dateEnd);

            // Each day from dateStart is taken in turn and keeps dateStart's time of day. An
            // unbounded range would list every day up to MaxValue.
            DateTime[] datesInRange = dtr_cal.GetSequence().ToArray();

            //get dates and exception dates, rules only within calculation range
            IEnumerable<DateTime> dates = Dates.Where(x => x >= dateStart && x <= dateEnd).Union(Rules.GenerateOccurrences(DateStart, dtr_cal, datesInRange));
            IEnumerable<DateTime> datesexcl = ExceptDates.Union(ExceptRules.GenerateOccurrences(DateStart, dtr_cal, datesInRange));

            //determine dates left after exceptions, order by date
            var sequence = from x in dates.Except(datesexcl) orderby x ascending select x;

            // A negative limit means the caller sets none, so OccurrenceLimit applies. If both are
            // set, the smaller one wins. For example, limit 5 with OccurrenceLimit 3 gives 3
            // dates.
            if (limit < 0) limit = OccurrenceLimit;
            else if (OccurrenceLimit > -1) limit = Math.Min(OccurrenceLimit, limit);

            if (limit > -1) return sequence.Take(limit);
            return sequence;
        }

        /// <summary>
        /// Calculate the end date. The Range property will be used to determine if the
        /// OccurrenceLimit or DateEnd will be calculated. Date.MaxValue is return if
        /// no valid  Range is set.
        /// </summary>
        /// <returns>Calculated end date</returns>
        public DateTime CalculateEndDate()
        {
            switch (Range)
            {
                // The loop ends when OccurrenceLimit is reached or the windows pass DateEnd,
                // whichever comes first.
                case RecurrenceRange.OccurrenceLimit:
                    DateTime[] dt = new DateTime[0];
                    DateTime datestart = DateStart;
                    //the occurrences are limited within a month, so loop month by month until the limit is reached
                    while (dt.Length < OccurrenceLimit && datestart <= DateEnd)
                    {
                        DateTime dateend = datestart.AddMonths(1);

                        // The request asks only for the dates still missing, and Union drops any
                        // day already counted. Each window starts one day after the last one
                        // ended.
                        dt = dt.Union(GenerateOccurrences(datestart, dateend, OccurrenceLimit - dt.Length)).ToArray();

                        // For example, a window from Jan 1 to Feb 1 is followed by one starting
                        // Feb 2. Because each window ends on the day after a month and the next
                        // starts the day after that, the months do not overlap.
                        datestart = dateend.AddDays(1);
                    }
                    // With no dates counted (OccurrenceLimit 0 or less, or none before DateEnd)
                    // the pattern ends at DateEnd.
                    return dt.DefaultIfEmpty(DateEnd).Max();

                case RecurrenceRange.Date:
                    return DateEnd;
            }

            return DateTime.MaxValue;

        }

        #endregion
    }
}
