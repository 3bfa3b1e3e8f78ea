using System.Data.Common;
using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Common.Extensions
{
    /// <summary>
    /// The one-statement helpers open their own connection and close it again; parameters are
    /// positional (@0, @1, ...).
    /// </summary>
    public static class ConnectionFactoryExtensions
    {
        public static DbConnection OpenConnection(this IConnectionFactory connectionFactory)
        {
            var connection = connectionFactory.CreateConnection();
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Null when no row comes back or the value is NULL.
        /// </summary>
        public static object ExecuteScalar(this IConnectionFactory connectionFactory, string sql, params object[] args)
        {
            using (var connection = connectionFactory.OpenConnection())
                return connection.ExecuteScalar(sql, args);
        }

        public static int ExecuteNonQuery(this IConnectionFactory connectionFactory, string sql, params object[] args)
        {
            using (var connection = connectionFactory.OpenConnection())
                return connection.ExecuteNonQuery(sql, args);
        }
    }
}
