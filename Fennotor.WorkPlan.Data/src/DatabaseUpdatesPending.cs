/*
 * Holds the names of migrations not yet applied, as GetPendingUpdates returns them.
 */
namespace Fennotor.WorkPlan.Data
{
    public class DatabaseUpdatesPending
    {
        public string[] StepsPending { get; set; }
    }
}
