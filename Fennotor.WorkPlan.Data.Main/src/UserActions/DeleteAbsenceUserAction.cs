namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    /// <summary>
    /// Audit entry for a deleted absence.
    /// </summary>
    public class DeleteAbsenceUserAction : IUserAction
    {
        private int absenceRowId;

        public DeleteAbsenceUserAction(int absenceRowId)
        {
            this.absenceRowId = absenceRowId;
        }

        public string Description => $"Slettet fravær med rad-ID {absenceRowId}.";
    }
}
