/*
 * Audit entry for editing an addition; the Norwegian Description names the addition row id passed
 * in.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class EditAdditionUserAction : IUserAction
    {
        private int additionRowId;

        public EditAdditionUserAction(int additionRowId)
        {
            this.additionRowId = additionRowId;
        }

        public string Description => $"Endret tillegg med rad-ID {additionRowId}.";
    }
}
