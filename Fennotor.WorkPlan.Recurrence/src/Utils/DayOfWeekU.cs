/*
 * Converts day numbers in which 7 means Sunday into DayOfWeek values. 0 also gives Sunday, and
 * other numbers are cast without a range check. GetName passes the result to the DayOfWeek GetName
 * extension.
 */
using System;

using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Recurrence.Utils
{
    public static class DayOfWeekU
    {
        public static DayOfWeek FromNumber(int number)
        {
            return number == 7 ? DayOfWeek.Sunday : (DayOfWeek)number;
        }
        public static string GetName(int number)
        {
            return FromNumber(number).GetName();
        }
    }
}
