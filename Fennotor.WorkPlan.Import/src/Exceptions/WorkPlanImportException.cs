/*
 * The exception type that the import view catches to show its message.
 */
using System;

namespace Fennotor.WorkPlan.Import.Exceptions
{
    public class WorkPlanImportException : Exception
    {
        public WorkPlanImportException(string message)
            : base(message)
        {
        }

        public WorkPlanImportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
