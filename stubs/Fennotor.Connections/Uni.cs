// Stands in for the maker's connection library (Fennotor.Connections): the ERP login details and
// the connection factory built from them.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using Fennotor.Connections.Sql.Databases;
using Fennotor.Connections.Uni;

namespace Fennotor.Connections
{
    public interface IFennotorUniConnectionFactory
    {
        /// <summary>
        /// An unopened connection to the client's company database (uni_ClientNo).
        /// </summary>
        DbConnection CreateConnection();
    }

    public class UniConnectionFactory : IFennotorUniConnectionFactory
    {
        private readonly string connectionString;
        private readonly IDictionary<string, string> databases;

        public UniConnectionFactory(IUniConnectionInfo info)
        {
            databases = new Dictionary<string, string>
            {
                { "c", string.Format("uni_{0}", info.ClientNo) },
                { "t", string.Format("unit_{0}", info.ClientNo) },
                { "y", string.Format("uni_{0}_{1}", info.ClientNo, info.ClientYear) },
                { "ty", string.Format("unit_{0}_{1}", info.ClientNo, info.ClientYear) }
            };
            connectionString = new SqlConnectionStringBuilder
            {
                DataSource = info.DataSource,
                UserID = info.UserId,
                Password = info.Password,
                InitialCatalog = databases["c"]
            }.ToString();
        }

        public DbConnection CreateConnection()
        {
            return new Connection(connectionString, databases);
        }
    }
}

namespace Fennotor.Connections.Uni
{
    public interface IUniConnectionInfo
    {
        string DataSource { get; }
        string UserId { get; }
        string Password { get; }
        int ClientNo { get; }
        int ClientYear { get; }
        int UniUserId { get; }
        int ModuleId { get; }
    }

    public class UniConnectionInfo : IUniConnectionInfo
    {
        public string DataSource { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public int ClientNo { get; set; }
        public int ClientYear { get; set; }
        public int UniUserId { get; set; }
        public int ModuleId { get; set; }
    }
}

namespace Fennotor.Connections.Uni.Extensions
{
    public static class UniConnectionInfoExtensions
    {
        public static IFennotorUniConnectionFactory CreateUniConnectionFactory(this IUniConnectionInfo info)
        {
            return new UniConnectionFactory(info);
        }

        public static DbConnection OpenConnection(this IUniConnectionInfo info)
        {
            var connection = info.CreateUniConnectionFactory().CreateConnection();
            connection.Open();
            return connection;
        }
    }
}
