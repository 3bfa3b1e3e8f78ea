/*
 * Audit entry recording that one work plan row, given by its id, was transferred to hour
 * registration.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class GenerateRowUserAction : IUserAction
    {
        private int workPlanRowId;

        public GenerateRowUserAction(int workPlanRowId)
        {
            this.workPlanRowId = workPlanRowId;
        }

        public string Description => $"Rad med ID {workPlanRowId} overført til timeregistrering.";
    }
}
