/*
 * A mutable start and end pair that lazily enumerates points from Start through End inclusive at a
 * fixed step, one day by default.
 */
using System;
using System.Collections.Generic;

namespace Fennotor.WorkPlan.Recurrence
{
    public class DateTimeRange
    {
        public DateTime Start, End;

        public DateTimeRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public IEnumerable<DateTime> GetSequence()
        {
            return GetSequence(TimeSpan.FromDays(1));
        }
        public IEnumerable<DateTime> GetSequence(TimeSpan interval)
        {
            DateTime dt = Start;
            // A Start after End yields nothing, and a Start equal to End yields one value.
            while (dt <= End)
            {
                yield return dt;
                // Stepping past DateTime.MaxValue throws, and the catch ends the sequence, so a
                // range ending at MaxValue still terminates.
                try
                {
                    dt += interval;
                }
                catch (ArgumentOutOfRangeException)
                {
                    break;
                }
            }
        }

    }

}
