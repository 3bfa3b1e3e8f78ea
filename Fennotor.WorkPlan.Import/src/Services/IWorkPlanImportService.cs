/*
 * Starting a batch opens a connection that the returned batch owns until it is disposed.
 */
namespace Fennotor.WorkPlan.Import.Services
{
    public interface IWorkPlanImportService
    {
        IWorkPlanImportBatch StartBatch();
    }
}
