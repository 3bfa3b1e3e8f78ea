/*
 * Runs staged work plan imports over a per-user client connection. StartBatch creates the
 * connection and refuses to go on if it is not on the client's latest year or if HasImportedData
 * is not set, logging off before it throws; otherwise it hands the connection to a
 * WorkPlanImportBatch. The batch claims one staged row per Import call, runs the import procedure
 * for that row in a transaction, and on Dispose completes the batch and logs off.
 */
using System;

using Fennotor.Import.Batch;

using Fennotor.WorkPlan.Import.Exceptions;
using Fennotor.WorkPlan.UniInterop;

using Fennotor.Interop.UniV3.UserConnections;

namespace Fennotor.WorkPlan.Import.Services
{
    public class WorkPlanImportService : IWorkPlanImportService
    {
        private readonly IFactory<IUniClientConnection> uniClientConnectionFactory;
        public WorkPlanImportService(IFactory<IUniClientConnection> uniClientConnectionFactory)
        {
            this.uniClientConnectionFactory = uniClientConnectionFactory;
        }

        public IWorkPlanImportBatch StartBatch()
        {
            var connection = uniClientConnectionFactory.Create();

            // Compares the connection's year with the highest year registered for the same client
            // number, so any older year is rejected.
            if (connection.ClientYear < connection.GetSQL<short>("SELECT MAX(Year) FROM uniadmin..adm_Client WHERE Number = @1", connection.ClientNo))
            {
                using (new UniInterop.ScopedUniClientConnection(connection)) { } // Log off
                throw new WorkPlanImportException("You logged on to a previous year. Log in to the latest client year and try again.");
            }

            // ISNULL makes a NULL flag count as 0, so it is rejected too.
            if (connection.GetSQL<short>("SELECT TOP 1 ISNULL(HasImportedData,0) FROM ty..System", connection.ClientNo) == 0)
            {
                using (new UniInterop.ScopedUniClientConnection(connection)) { } // Log off
                throw new WorkPlanImportException("Starting ID has not been set. This most likely means that the client is in the process of transitioning to a new year. Try again later.");
            }
            
            // From here on the batch owns the connection, and only its Dispose logs off.
            return new WorkPlanImportBatch(connection);
        }
    }

    public class WorkPlanImportBatch : IWorkPlanImportBatch
    {
        private IUniClientConnection connection;
        private ImportBatch batch;
        public WorkPlanImportBatch(IUniClientConnection connection)
        {
            this.connection = connection;
            batch = new ImportBatch(this.connection, TimeSpan.FromMinutes(10)); // 10 min timeout.
        }

        public void Import(int importWorkPlanId)
        {
            batch.Refresh(false);   // Obtain lock

            // The update claims the row only while its status is 0 or -1, so a row that is already
            // claimed or changed affects no row and throws; a second Import of the same id in this
            // batch finds status -2 and throws as well. The claim is written before and outside
            // the transaction below, so a failure of that transaction does not undo it.
            if (connection.Execute(@"UPDATE t.[WorkPlan].[Import_WorkPlans] SET [Import_Status] = -2, [Import_BatchRef] = @2 WHERE [Id] = @1 AND [Import_Status] IN (0,-1);", importWorkPlanId, batch.ID) == 0)
            {
                throw new WorkPlanImportStatusChangeDetectedException();
            }

            try
            {
                using (connection.BeginTransaction())
                {
                    connection.Execute(@"EXEC t.[WorkPlan].[usp_Import_WorkPlan] @Import_WorkPlanId = @1;", importWorkPlanId);
                    connection.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                // The status-change exception above is thrown before this try, so it reaches the
                // caller unwrapped and can be told apart from procedure failures.
                throw new WorkPlanImportException(string.Format("An error occurred importing Import_WorkPlan row with Id {0}.", importWorkPlanId), ex);
            }
        }

        public void Dispose()
        {
            // Complete runs before the batch is disposed and before log-off; if either call
            // throws, the log-off below is skipped.
            batch.Complete();
            batch.Dispose();

            // Log off
            using (new UniInterop.ScopedUniClientConnection(connection)) { }
        }
    }
}
