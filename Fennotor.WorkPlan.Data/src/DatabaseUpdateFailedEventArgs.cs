/*
 * Carries the caught exception and a message naming the failed migration.
 */
using System;

namespace Fennotor.WorkPlan.Data
{
    public class DatabaseUpdateFailedEventArgs : EventArgs
    {
        public Exception Exception { get; set; }

        public string ErrorMessage { get; set; }
    }
}
