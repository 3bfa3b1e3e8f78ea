/*
 * Audit entry for creating an addition; the Norwegian Description names the row id passed in.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class CreateAdditionUserAction : IUserAction
    {
        private int additionRowRef;

        public CreateAdditionUserAction(int additionRowRef)
        {
            this.additionRowRef = additionRowRef;
        }

        public string Description => $"Opprettet tillegg med rad-ID {additionRowRef}.";
    }
}
