/*
 * Exception that refuses to delete a whole work plan that already contains generated rows.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanLockedWorkPlanDeletionException : WorkPlanException
    {
        public WorkPlanLockedWorkPlanDeletionException()
            : base("This workplan already contains generated rows, and cannot be deleted.")
        {
        }

    }
}
