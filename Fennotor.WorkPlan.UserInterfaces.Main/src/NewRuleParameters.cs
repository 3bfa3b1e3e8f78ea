/*
 * Carries the order, employee, hour activity, time span, amount and recurrence pattern for a new
 * rule, and renders them as one readable line for logging or display.
 */
using System;
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.UserInterfaces.Main.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    public class NewRuleParameters
    {
        public int OrderRef { get; set; }
        public int EmployeeRef { get; set; }
        public int HourActivityRef { get; set; }
        public DateTime FromTime { get; set; }
        public DateTime ToTime { get; set; }
        public decimal Amount { get; set; }
        public SimpleRecurrencePattern RecurrencePattern { get; set; }

        public override string ToString()
        {
            // Only the time of day of FromTime and ToTime is printed, so their date parts do not
            // appear; the recurrence is shown through its description.
            return string.Format("NewRuleParameters[ Order = {0}, Employee = {1}, HourActivity = {2}, FromTime = {3}, ToTime = {4}, Amount = {5}, Recurrence: {6} ]", 
                OrderRef, 
                EmployeeRef, 
                HourActivityRef,
                FromTime.ToShortTimeString(),
                ToTime.ToShortTimeString(),
                Amount,
                RecurrencePattern.GetRecurrenceDescription());
        }

    }
}
