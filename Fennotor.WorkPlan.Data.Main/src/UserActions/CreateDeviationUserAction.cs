/*
 * Audit entry for creating a deviation; the Norwegian Description names the deviation row id
 * passed in.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class CreateDeviationUserAction : IUserAction
    {
        private int deviationRowId;

        public CreateDeviationUserAction(int deviationRowId)
        {
            this.deviationRowId = deviationRowId;
        }

        public string Description => $"Opprettet avvik med rad-ID {deviationRowId}.";
    }
}
