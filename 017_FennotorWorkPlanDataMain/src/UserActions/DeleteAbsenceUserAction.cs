namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    /// <summary>
    /// Audit entry for a deleted absence; note the text says "avvik", not "fravær".
    /// </summary>
    public class DeleteAbsenceUserAction : IUserAction
    {
        private int absenceRowId;

        public DeleteAbsenceUserAction(int absenceRowId)
        {
            this.absenceRowId = absenceRowId;
        }

        public string Description => $"Slettet avvik med rad-ID {absenceRowId}.";
    }
}
