using System.Collections.Generic;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Data.Main
{
    /// <summary>
    /// Reads the columns of a table that holds one record (e.g. t..Company). The record is read
    /// once, on the first Get; a missing record or NULL gives default(T).
    /// </summary>
    internal class SingleRecordTableHelp
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly string tableName;
        private IDictionary<string, object> record;

        public SingleRecordTableHelp(IConnectionFactory connectionFactory, string tableName)
        {
            this.connectionFactory = connectionFactory;
            this.tableName = tableName;
        }

        public T Get<T>(string column)
        {
            if (record == null)
                using (var connection = connectionFactory.OpenConnection())
                    record = connection.GetDict("SELECT TOP (1) * FROM " + tableName + ";") ?? new Dictionary<string, object>();

            object value;
            record.TryGetValue(column, out value);
            return value.TryTo<T>();
        }
    }
}
