// Stands in for the ERP's import-batch library (Fennotor.Import.Batch): a numbered import batch
// holding the client's import lock, which lapses after the timeout unless Refresh renews it.
// Kept in the ERP table t..Import_Batch (ID int identity, Expires datetime UTC, Completed bit).
using System;

using Fennotor.Interop.UniV3.UserConnections;

namespace Fennotor.Import.Batch
{
    public class ImportBatch : IDisposable
    {
        private readonly IUniClientConnection connection;
        private readonly TimeSpan timeout;

        public int ID { get; private set; }

        public ImportBatch(IUniClientConnection connection, TimeSpan timeout)
        {
            this.connection = connection;
            this.timeout = timeout;
            // A new batch holds no lock until Refresh.
            ID = connection.GetSQL<int>("INSERT INTO t..Import_Batch (Expires, Completed) OUTPUT INSERTED.ID VALUES (GETUTCDATE(), 0);");
        }

        /// <summary>
        /// Takes or renews the lock for the timeout; unless force is set, another batch's live lock
        /// makes it throw.
        /// </summary>
        public void Refresh(bool force)
        {
            if (connection.Execute(@"UPDATE t..Import_Batch WITH (TABLOCKX) SET Expires = DATEADD(SECOND, @2, GETUTCDATE())
WHERE ID = @1 AND Completed = 0 AND (@3 = 1 OR NOT EXISTS (SELECT 1 FROM t..Import_Batch WHERE ID <> @1 AND Completed = 0 AND Expires > GETUTCDATE()));",
                ID, (int)timeout.TotalSeconds, force) == 0)
            {
                throw new InvalidOperationException(string.Format("Import batch {0} could not take the import lock.", ID));
            }
        }

        public void Complete()
        {
            connection.Execute("UPDATE t..Import_Batch SET Completed = 1 WHERE ID = @1;", ID);
        }

        /// <summary>
        /// Gives up the lock at once.
        /// </summary>
        public void Dispose()
        {
            connection.Execute("UPDATE t..Import_Batch SET Expires = GETUTCDATE() WHERE ID = @1;", ID);
        }
    }
}
