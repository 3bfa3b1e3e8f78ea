/*
 * Acquires a lock on one table row for a given time span.
 */
using System;

namespace Fennotor.WorkPlan.Data.Services
{
    public interface IRecordLockService
    {
        IHeldRecordLock AcquireLock(string tableName, int rowId, TimeSpan expiresIn);
    }
}
