/*
 * Exception that refuses to delete a rule which already has generated descendant rows.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanLockedRowDeletionException : WorkPlanException
    {
        public WorkPlanLockedRowDeletionException()
            : base("The specified RULE has descendant rows of type GENERATED, and cannot be deleted.")
        {
        }

    }
}
