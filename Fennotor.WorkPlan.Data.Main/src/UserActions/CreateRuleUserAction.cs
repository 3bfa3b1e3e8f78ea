/*
 * Audit entry for creating a rule; the Norwegian Description cites the work plan id it was given.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class CreateRuleUserAction : IUserAction
    {
        private int workPlanRef;

        public CreateRuleUserAction(int workPlanRef)
        {
            this.workPlanRef = workPlanRef;
        }

        public string Description => $"Opprettet en ny regel med arbeidsplan-ID {workPlanRef}.";
    }
}
