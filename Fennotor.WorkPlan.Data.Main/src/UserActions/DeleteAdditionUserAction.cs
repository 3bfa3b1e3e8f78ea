/*
 * Audit entry for deleting an addition; the Norwegian Description cites the work plan id it was
 * given.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class DeleteAdditionUserAction : IUserAction
    {
        private int workPlanRef;

        public DeleteAdditionUserAction(int workPlanRef)
        {
            this.workPlanRef = workPlanRef;
        }

        public string Description => $"Slettet tillegg med arbeidsplan-ID {workPlanRef}.";
    }
}
