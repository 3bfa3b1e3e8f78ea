/*
 * Exception raised when a rule deletion is attempted although the calling operation did not allow
 * rules to be deleted.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanIllegalRuleDeletionException : WorkPlanException
    {
        public WorkPlanIllegalRuleDeletionException()
            : base("An attempt was made to delete a RULE, but the deletion of rules was not permitted by the function call. This should not be possible, so if you see this message, report it to the developer.")
        {
        }

    }
}
