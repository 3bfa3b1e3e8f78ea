/*
 * Audit entry for editing a rule; the Norwegian Description cites the work plan id it was given.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class EditRuleUserAction : IUserAction
    {
        private int workPlanRef;

        public EditRuleUserAction(int workPlanRef)
        {
            this.workPlanRef = workPlanRef;
        }

        public string Description => $"Endret regel med arbeidsplan-ID {workPlanRef}.";
    }
}
