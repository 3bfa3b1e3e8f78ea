/*
 * Exception with a fixed message, thrown by WorkPlanImportBatch.Import when claiming a staged row
 * updates nothing.
 */
namespace Fennotor.WorkPlan.Import.Exceptions
{
    public class WorkPlanImportStatusChangeDetectedException : WorkPlanImportException
    {
        public WorkPlanImportStatusChangeDetectedException()
            : base("Status change detected.")
        {
        }
    }
}
