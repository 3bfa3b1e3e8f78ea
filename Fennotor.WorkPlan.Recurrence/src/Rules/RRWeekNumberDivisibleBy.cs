using System;

using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    /// <summary>
    /// Matches dates whose week number from GetWeekNumber is a multiple of _number. A _number of 0
    /// throws DivideByZeroException.
    /// </summary>
    public class RRWeekNumberDivisibleBy : RecurrenceRuleBase
    {
        private readonly int _number;

        public RRWeekNumberDivisibleBy(int number)
        {
            _number = number;
        }
        public override bool Match(DateTime patternstart, DateTimeRange dtr, DateTime date)
        {
            //a week is defined as a week that begins (inclusive) on a Monday and ends (inclusive) on a Sunday.
            return date.GetWeekNumber() % _number == 0;
        }
    }
}
