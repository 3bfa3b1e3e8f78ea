/*
 * Base exception for the work plan data layer, derived from ApplicationException, with an optional
 * message.
 */
using System;

namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanException : ApplicationException
    {
        public WorkPlanException()
        {
        }

        public WorkPlanException(string message) : base(message)
        {
        }
    }
}
