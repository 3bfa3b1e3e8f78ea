using System;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Recurrence.Rules
{
    //i.e. the number of day in range for this occurrence (second day, what is the date)
    public class RROccurrenceNumber : RecurrenceRuleBase
    {
        public int Number;

        public RROccurrenceNumber(int number)
        {
            Number = number;
        }

        protected override IEnumerable<DateTime> _GenerateOccurrences(DateTime patternstart, DateTimeRange dtr, IEnumerable<DateTime> dates)
        {
            //0 means nothing, so do nothing
            if (Number == 0) yield break;

            //get dates first
            DateTime[] _dates = dates.ToArray();

            //then see if we have a valid number
            if (_dates.Length >= Number) yield return _dates[Number - 1];
        }
    }
}
