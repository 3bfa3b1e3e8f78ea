// Stands in for the maker's connection library (Fennotor.Connections): the ERP session object "US"
// (here a plain object holding the login details), the connection info read from it, and an ERP
// client connection over the same SQL Server login.
using System;
using System.Data;
using System.Data.Common;
using Fennotor.Connections.Extensions;
using Fennotor.Connections.Uni;
using Fennotor.Connections.Uni.Extensions;
using Fennotor.Interop.UniV3.UserConnections;

namespace Fennotor.Connections.USInterop
{
    /// <summary>
    /// Plain stand-in of the ERP's session object.
    /// </summary>
    public class US : UniConnectionInfo
    {
    }

    public class USUniConnectionInfo : UniConnectionInfo
    {
        public USUniConnectionInfo(object us)
        {
            var session = (US)us;
            DataSource = session.DataSource;
            UserId = session.UserId;
            Password = session.Password;
            ClientNo = session.ClientNo;
            ClientYear = session.ClientYear;
            UniUserId = session.UniUserId;
            ModuleId = session.ModuleId;
        }
    }

    public static class USExtensions
    {
        public static object CreateUS(this IUniConnectionInfo info)
        {
            return new US
            {
                DataSource = info.DataSource,
                UserId = info.UserId,
                Password = info.Password,
                ClientNo = info.ClientNo,
                ClientYear = info.ClientYear,
                UniUserId = info.UniUserId,
                ModuleId = info.ModuleId
            };
        }
    }
}

namespace Fennotor.Connections.UserConnectionsInterop
{
    public static class UserConnectionsExtensions
    {
        public static IUniClientConnection CreateUniClientConnection(this IUniConnectionInfo info)
        {
            return new UniClientConnection(info);
        }
    }

    /// <summary>
    /// Holds one open connection until Close; parameters are one-based (@1, @2, ...).
    /// </summary>
    public class UniClientConnection : IUniClientConnection, IInstanceConnection
    {
        private readonly DbConnection connection;
        private DbTransaction transaction;

        public UniClientConnection(IUniConnectionInfo info)
        {
            US = USInterop.USExtensions.CreateUS(info);
            UniUserID = info.UniUserId;
            ClientNo = info.ClientNo;
            ClientYear = info.ClientYear;
            connection = info.CreateUniConnectionFactory().CreateConnection();
            connection.Open();
        }

        public object US { get; private set; }
        public int UniUserID { get; private set; }
        public int ClientNo { get; private set; }
        public int ClientYear { get; private set; }

        private DbCommand CreateCommand(string sql, object[] args)
        {
            var command = connection.CreateCommand(sql, 1, args);
            command.Transaction = transaction;
            return command;
        }

        public int Execute(string sql, params object[] args)
        {
            using (var command = CreateCommand(sql, args))
                return command.ExecuteNonQuery();
        }

        public T GetSQL<T>(string sql, params object[] args)
        {
            using (var command = CreateCommand(sql, args))
            {
                var value = command.ExecuteScalar();
                return value == null || value == DBNull.Value ? default(T) : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        public DataTable ExecuteDataTable(string sql, params object[] args)
        {
            var table = new DataTable();
            using (var command = CreateCommand(sql, args))
            using (var reader = command.ExecuteReader())
                table.Load(reader);
            return table;
        }

        public IDisposable BeginTransaction()
        {
            return transaction = connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            transaction.Commit();
            transaction = null;
        }

        public void Close()
        {
            connection.Dispose();
        }
    }
}
