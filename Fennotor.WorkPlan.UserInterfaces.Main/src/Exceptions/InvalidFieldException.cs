using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Exceptions
{
    /// <summary>
    /// Entered values that cannot be used; the message lists them for the user.
    /// </summary>
    public class InvalidFieldException : Exception
    {
        public InvalidFieldException(string message)
            : base(message)
        {
        }
    }
}
