using System;
using System.Linq.Expressions;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters
{
    public static class WorkPlanFilters
    {
        /// <summary>
        /// The Monday of the selected week, without time of day.
        /// </summary>
        public static DateTime WeekStart(this ISelection selection)
        {
            return selection.ActiveSelection.Date.DateByDayOfWeek(DayOfWeek.Monday).Date;
        }

        /// <summary>
        /// The plans of the selected order or employee; in any other group mode none.
        /// </summary>
        public static Expression<Func<Data.EFModels.WorkPlan.WorkPlan, bool>> ForGroup(this ISelection selection)
        {
            var groupRef = selection.ActiveSelection.GroupRef;
            switch (selection.GroupMode)
            {
                case GroupMode.Order:
                    return wp => wp.OrderRef == groupRef;
                case GroupMode.Employee:
                    return wp => wp.EmployeeRef == groupRef;
                default:
                    return wp => false;
            }
        }

        /// <summary>
        /// Plans whose period overlaps the selected week.
        /// </summary>
        public static Expression<Func<Data.EFModels.WorkPlan.WorkPlan, bool>> ActiveInWeek(this ISelection selection)
        {
            var weekStart = selection.WeekStart();
            var weekEnd = weekStart.AddDays(6);
            return wp => wp.StartDate <= weekEnd && wp.EndDate >= weekStart;
        }
    }
}
