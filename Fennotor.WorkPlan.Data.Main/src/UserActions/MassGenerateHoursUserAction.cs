/*
 * Audit entry for a mass generation run; it reports how many rows were generated and includes a
 * free-text description of the selection used.
 */
namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class MassGenerateHoursUserAction : IUserAction
    {
        private int rowCount;
        private string selectionDescription;

        public MassGenerateHoursUserAction(int rowCount, string selectionDescription)
        {
            this.rowCount = rowCount;
            this.selectionDescription = selectionDescription;
        }

        public string Description => $"Massegenerering kjørt. {rowCount} rader ble generert. Utvalg: {selectionDescription}.";
    }
}
