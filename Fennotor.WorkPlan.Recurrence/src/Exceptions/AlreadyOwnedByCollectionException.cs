/*
 * An application exception with a fixed message saying a rule is already owned by a collection. It
 * takes no arguments.
 */
using System;

namespace Fennotor.WorkPlan.Recurrence.Exceptions
{
    public class AlreadyOwnedByCollectionException : ApplicationException
    {
        public AlreadyOwnedByCollectionException()
            : base("The rule is already owned by a collection!")
        {

        }
    }
}
