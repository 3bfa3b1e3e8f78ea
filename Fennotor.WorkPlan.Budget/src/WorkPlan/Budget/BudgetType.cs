/*
 * Enumerations for budget distribution, recurrence, week-number intervals and renewal status;
 * DistributionKey and DistributionMode have no zero member.
 */
using Fennotor.WorkPlan.Strings;

namespace Fennotor.WorkPlan.Budget
{
    public enum DistributionKey { Week=2, Month=3, Year=4}
    public enum DistributionMode { Fixed=1, Weekdays=2 }
    public enum RecurrenceMode { None=0,Interval=1,Even=2,Odd=3 }
    public enum WeekdaysIntervalMode { None=0,OddWeekNumbers=1,EvenWeekNumbers=2 }
    public enum RenewalRowStatus { None = 0, Renewed = 1, Renewing = 2, Failed = 3 }
}
