/*
 * Audit entry for editing a deviation; the Norwegian Description names the deviation row id passed
 * in.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class EditDeviationUserAction : IUserAction
    {
        private int deviationRowId;

        public EditDeviationUserAction(int deviationRowId)
        {
            this.deviationRowId = deviationRowId;
        }

        public string Description => $"Endret avvik med rad-ID {deviationRowId}.";
    }
}
