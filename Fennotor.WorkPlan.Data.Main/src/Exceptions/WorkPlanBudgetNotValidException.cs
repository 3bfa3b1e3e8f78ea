/*
 * Signals a failed budget check and keeps the check's result attached.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanBudgetNotValidException : WorkPlanException
    {
        /// <summary>
        /// Set by the constructor; subclasses may also set it.
        /// </summary>
        public WorkPlanBudgetCheckResult Result { get; protected set; }

        public WorkPlanBudgetNotValidException(WorkPlanBudgetCheckResult result)
            : base("The budget check failed.")
        {
            Result = result;
        }
    }
}
