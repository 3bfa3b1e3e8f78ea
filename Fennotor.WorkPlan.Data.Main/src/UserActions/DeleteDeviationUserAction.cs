/*
 * Audit entry for deleting a deviation; the Norwegian Description names the deviation row id
 * passed in.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class DeleteDeviationUserAction : IUserAction
    {
        private int deviationRowId;

        public DeleteDeviationUserAction(int deviationRowId)
        {
            this.deviationRowId = deviationRowId;
        }

        public string Description => $"Slettet avvik med rad-ID {deviationRowId}.";
    }
}
