/*
 * Provides expiring per-row locks, stored as rows in the WorkPlan.RecordLocks table. AcquireLock
 * builds a HeldRecordLock, whose constructor inserts the lock row, or throws RecordLockException
 * if an unexpired lock for the same table and row exists. The holder keeps the inserted Id,
 * extends the expiry through Renew and deletes the row in Dispose. Each of these opens its own
 * connection and switches it to database t. Expiry times are computed in UTC on the client and
 * compared with GETUTCDATE on the server.
 */
using System;
using System.Data.Common;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Exceptions;

namespace Fennotor.WorkPlan.Data.Services
{
    public class RecordLockService : IRecordLockService
    {
        private readonly IConnectionFactory _connectionFactory;
        private readonly IUniLoginInfo _uniLoginInfo;

        public RecordLockService(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
        {
            _connectionFactory = connectionFactory;
            _uniLoginInfo = uniLoginInfo;
        }

        public IHeldRecordLock AcquireLock(string tableName, int rowId, TimeSpan expiresIn)
        {
            // The database is hit immediately, so this call may throw RecordLockException.
            // Disposing the returned object deletes the lock row.
            return new HeldRecordLock(_connectionFactory, _uniLoginInfo, expiresIn, tableName, rowId);
        }

        private class HeldRecordLock : IHeldRecordLock
        {
            private readonly IConnectionFactory _connectionFactory;
            /// <summary>
            /// Kept so that each Renew extends the lock by the same span given at acquisition.
            /// </summary>
            private readonly TimeSpan _expiresIn;
            private readonly string _tableName;
            private readonly int _rowId;
            private readonly int _recordLockId;

            /// <summary>
            /// Construction is the acquisition: an object that is built without an exception holds
            /// the Id of its inserted lock row.
            /// </summary>
            public HeldRecordLock(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo, TimeSpan expiresIn, string tableName, int rowId)
            {
                _connectionFactory = connectionFactory;
                _expiresIn = expiresIn;
                _tableName = tableName;
                _rowId = rowId;

                using (var db = OpenConnection())
                {
                    // The existence check and the insert run as one statement, with a TABLOCKX
                    // hint on the table. Only an unexpired lock blocks: for example, a lock on
                    // table X row 5 whose Expires has already passed does not block, and a new row
                    // is added beside it. OUTPUT collects the new Id, and when nothing was
                    // inserted the final SELECT returns no row, which is the null case checked
                    // below.
                    var newRecordLockId = db.ExecuteScalar(
                        @"
DECLARE @TableName VARCHAR(100) = @0;
DECLARE @RowId INT = @1;
DECLARE @UserId INT = @2;
DECLARE @Expires DATETIME = @3;

DECLARE @NewRecords TABLE (Id INT);

INSERT INTO WorkPlan.RecordLocks WITH (TABLOCKX) (Expires, TableName, RowId, UserId)
OUTPUT INSERTED.ID INTO @NewRecords (Id)
  SELECT @Expires, @TableName, @RowId, @UserId
  WHERE NOT EXISTS(SELECT *
                   FROM WorkPlan.RecordLocks
                   WHERE TableName = @TableName
                     AND RowId = @RowId
                     AND Expires > GETUTCDATE());

SELECT Id FROM @NewRecords;
", tableName,
                        rowId,
                        uniLoginInfo.UserId,
                        DateTime.UtcNow + _expiresIn);

                    if (newRecordLockId == null)
                    {
                        throw new RecordLockException(_tableName, _rowId);
                    }

                    _recordLockId = (int)newRecordLockId;
                }

            }

            /// <summary>
            /// Deletes by Id only, whether or not the lock has expired. If it expired and another
            /// caller took the row, that newer lock has a different Id and is left untouched.
            /// </summary>
            public void Dispose()
            {
                using (var db = OpenConnection())
                {
                    db.ExecuteNonQuery(
                        @"
DECLARE @RecordLockId INT = @0;

DELETE FROM WorkPlan.RecordLocks
WHERE Id = @RecordLockId;
",
                        _recordLockId);
                }
            }

            /// <summary>
            /// Returns true only if this lock's row still exists and has not expired. An expired
            /// lock is not revived, even when nobody else took the row. Otherwise the new expiry is
            /// the current UTC time plus the original span.
            /// </summary>
            public bool Renew()
            {
                using (var db = OpenConnection())
                {
                    return db.ExecuteNonQuery(
                        @"
DECLARE @RecordLockId INT = @0;
DECLARE @Expires DATETIME = @1;

UPDATE WorkPlan.RecordLocks
SET Expires = @Expires
WHERE Id = @RecordLockId
  AND Expires > GETUTCDATE();
",
                        _recordLockId,
                        DateTime.UtcNow + _expiresIn) > 0;
                }
            }

            /// <summary>
            /// The queries name tables by schema only, so the connection is switched to database t
            /// first.
            /// </summary>
            private DbConnection OpenConnection()
            {
                var connection = _connectionFactory.OpenConnection();
                connection.ChangeDatabase("t");
                return connection;
            }
        }
    }
}
