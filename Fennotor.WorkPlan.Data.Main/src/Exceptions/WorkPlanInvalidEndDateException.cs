/*
 * Exception that refuses a new end date because registrations already exist after that date.
 */
using System;

namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanInvalidEndDateException : WorkPlanException
    {
        /// <summary>
        /// Only the dated constructor sets this; the parameterless one leaves it at
        /// DateTime.MinValue.
        /// </summary>
        public DateTime BlockingDate { get; private set; }

        public WorkPlanInvalidEndDateException()
            : base("Cannot set the specified end date. Registrations already exist beyond the specified date.")
        {
        }

        /// <summary>
        /// The blocking date is also appended to the message in parentheses.
        /// </summary>
        public WorkPlanInvalidEndDateException(DateTime blockingDate)
            : base($"Cannot set the specified end date. Registrations already exist beyond the specified date. ({blockingDate})")
        {
            this.BlockingDate = blockingDate;
        }
    }
}
