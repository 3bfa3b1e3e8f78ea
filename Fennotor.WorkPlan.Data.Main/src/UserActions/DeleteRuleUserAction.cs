/*
 * Audit entry for deleting a rule; the Norwegian Description cites the work plan id it was given.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class DeleteRuleUserAction : IUserAction
    {
        private int workPlanRef;

        public DeleteRuleUserAction(int workPlanRef)
        {
            this.workPlanRef = workPlanRef;
        }

        public string Description => $"Slettet regel med arbeidsplan-ID {workPlanRef}.";
    }
}
