/*
 * Exception that refuses changes to a row that has been generated and is therefore locked.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanRowIsLockedException : WorkPlanException
    {
        public WorkPlanRowIsLockedException()
            : base("The row has been generated, and is locked against further modification.")
        {
        }

    }
}
