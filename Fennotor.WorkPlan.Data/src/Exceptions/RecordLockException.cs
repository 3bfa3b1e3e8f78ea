/*
 * Thrown when a row lock cannot be acquired; it carries the table name and row id, which also
 * appear in its message.
 */
using System;

namespace Fennotor.WorkPlan.Data.Exceptions
{
    [Serializable]
    public class RecordLockException : Exception
    {
        public string TableName { get; }

        public int RowId { get; }

        public RecordLockException(string tableName, int rowId) :
            base($"Error acquiring lock for record {rowId} in table '{tableName}'")
        {
            TableName = tableName;
            RowId = rowId;
        }
    }
}
