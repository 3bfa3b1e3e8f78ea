/*
 * Audit entry for creating an absence; the Norwegian Description names the new absence row's id.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class CreateAbsenceUserAction : IUserAction
    {
        private int absenceRowRef;

        public CreateAbsenceUserAction(int absenceRowRef)
        {
            this.absenceRowRef = absenceRowRef;
        }

        public string Description => $"Opprettet en nytt fravær med rad-ID {absenceRowRef}.";
    }
}
