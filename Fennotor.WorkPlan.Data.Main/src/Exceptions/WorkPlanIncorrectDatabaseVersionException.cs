/*
 * Exception for a database version mismatch; the caller supplies the whole message.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanIncorrectDatabaseVersionException : WorkPlanException
    {
        public WorkPlanIncorrectDatabaseVersionException(string message)
            : base(message)
        { }  

    }
}
