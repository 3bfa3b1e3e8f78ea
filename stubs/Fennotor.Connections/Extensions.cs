// Stands in for the maker's connection library (Fennotor.Connections): one-statement helpers on an
// open connection, with positional parameters @0, @1, ... (null is sent as NULL).
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fennotor.Connections.Uni;
using Fennotor.Connections.Uni.Extensions;

namespace Fennotor.Connections.Extensions
{
    public static class ConnectionExtensions
    {
        public static IFennotorUniConnectionFactory CreateConnectionFactory(this IUniConnectionInfo info)
        {
            return info.CreateUniConnectionFactory();
        }

        internal static DbCommand CreateCommand(this DbConnection connection, string sql, int firstIndex, object[] args)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                command.AddParameter("@" + (i + firstIndex), args[i]);
            return command;
        }

        public static void AddParameter(this DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Null when no row comes back or the value is NULL.
        /// </summary>
        public static object ExecuteScalar(this DbConnection connection, string sql, params object[] args)
        {
            using (var command = connection.CreateCommand(sql, 0, args))
            {
                var value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }

        public static int ExecuteNonQuery(this DbConnection connection, string sql, params object[] args)
        {
            using (var command = connection.CreateCommand(sql, 0, args))
                return command.ExecuteNonQuery();
        }

        public static DbDataReader ExecuteReader(this DbConnection connection, string sql, params object[] args)
        {
            using (var command = connection.CreateCommand(sql, 0, args))
                return command.ExecuteReader();
        }

        /// <summary>
        /// The first column of every row; NULL gives default(T).
        /// </summary>
        public static List<T> GetList<T>(this DbConnection connection, string sql, params object[] args)
        {
            var list = new List<T>();
            using (var reader = connection.ExecuteReader(sql, args))
            {
                while (reader.Read())
                    list.Add(reader.IsDBNull(0) ? default(T) : (T)Convert.ChangeType(reader.GetValue(0), Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)));
            }
            return list;
        }

        /// <summary>
        /// The first row by column name, or null when no row comes back.
        /// </summary>
        public static IDictionary<string, object> GetDict(this DbConnection connection, string sql, params object[] args)
        {
            using (var reader = connection.ExecuteReader(sql, args))
            {
                if (!reader.Read())
                    return null;
                var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < reader.FieldCount; i++)
                    row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                return row;
            }
        }
    }
}
