/*
 * Ways to choose a recurrence end date near the close of a year.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public enum RecurrenceEndDateCalculationMehod
    {
        LastDayOfYear,
        LastDayOfLastWeekOfYear
    }
}
