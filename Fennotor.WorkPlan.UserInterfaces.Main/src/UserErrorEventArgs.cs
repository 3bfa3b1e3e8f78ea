/*
 * Event arguments for reporting failures: ErrorEventArgs holds an exception, and
 * UserErrorEventArgs adds a message, so user-facing text can be sent with or without an exception.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception;

        #region [=== Constructor === ]
        public ErrorEventArgs(Exception e)
        {
            Exception = e;
        }
        #endregion
    }

    public class UserErrorEventArgs : ErrorEventArgs
    {
        public string Message { get; set; }

        #region [=== Constructor ===]
        public UserErrorEventArgs(string message, Exception exception = null)
            : base(exception)
        {
            Message = message;
        }
        #endregion
    }
}
