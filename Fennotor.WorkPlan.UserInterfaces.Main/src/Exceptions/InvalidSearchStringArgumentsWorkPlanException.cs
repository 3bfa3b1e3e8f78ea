/*
 * Signals a search string whose arguments are invalid for a column, putting the column name and
 * the raw search string into the message.
 */
using Fennotor.WorkPlan.Data.Main.Exceptions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Exceptions
{
    public class InvalidSearchStringArgumentsWorkPlanException : WorkPlanException
    {
        public InvalidSearchStringArgumentsWorkPlanException(string columnName, string searchString)
            : base($"Invalid arguments in SearchString for column '{columnName}': {searchString}")
        {
        }
    }
}
