// Stands in for the maker's connection library (Fennotor.Connections): a SQL Server connection to
// the client's databases on which the SQL's database prefixes name the client's databases:
// c = uni_<ClientNo>, t = unit_<ClientNo>, y = uni_<ClientNo>_<ClientYear>,
// ty = unit_<ClientNo>_<ClientYear>; other names (uniadmin) stay as written.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Fennotor.Connections.Sql.Databases
{
    public interface IConnection
    {
    }

    public class Connection : DbConnection
    {
        // A prefix counts only in a three-part name: "t..X", "t.dbo.X", "t.[WorkPlan].[X]".
        private static readonly Regex PrefixRegex = new Regex(@"(?<![\w\]\.@#$])(\w+)\.(?=\.|(\w+|\[[^\]]+\])\.(\w|\[))");

        private readonly SqlConnection connection;
        private readonly IDictionary<string, string> databases;

        public Connection(string connectionString, IDictionary<string, string> databases)
        {
            connection = new SqlConnection(connectionString);
            this.databases = databases;
        }

        private string MapDatabases(string sql)
        {
            return sql == null ? null : PrefixRegex.Replace(sql, m => MapDatabase(m.Groups[1].Value) + ".");
        }

        private string MapDatabase(string name)
        {
            string database;
            return databases.TryGetValue(name, out database) ? database : name;
        }

        public override string ConnectionString { get { return connection.ConnectionString; } set { connection.ConnectionString = value; } }
        public override string Database { get { return connection.Database; } }
        public override string DataSource { get { return connection.DataSource; } }
        public override string ServerVersion { get { return connection.ServerVersion; } }
        public override ConnectionState State { get { return connection.State; } }
        public override void ChangeDatabase(string databaseName) { connection.ChangeDatabase(MapDatabase(databaseName)); }
        public override void Close() { connection.Close(); }
        public override void Open() { connection.Open(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return connection.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new Command(this, connection.CreateCommand()); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                connection.Dispose();
            base.Dispose(disposing);
        }

        private class Command : DbCommand
        {
            private readonly Connection owner;
            private readonly SqlCommand command;

            public Command(Connection owner, SqlCommand command)
            {
                this.owner = owner;
                this.command = command;
            }

            public override string CommandText { get { return command.CommandText; } set { command.CommandText = owner.MapDatabases(value); } }
            public override int CommandTimeout { get { return command.CommandTimeout; } set { command.CommandTimeout = value; } }
            public override CommandType CommandType { get { return command.CommandType; } set { command.CommandType = value; } }
            public override bool DesignTimeVisible { get; set; }
            public override UpdateRowSource UpdatedRowSource { get { return command.UpdatedRowSource; } set { command.UpdatedRowSource = value; } }
            protected override DbConnection DbConnection { get { return owner; } set { } }
            protected override DbParameterCollection DbParameterCollection { get { return command.Parameters; } }
            protected override DbTransaction DbTransaction { get { return command.Transaction; } set { command.Transaction = (SqlTransaction)value; } }
            public override void Cancel() { command.Cancel(); }
            public override int ExecuteNonQuery() { return command.ExecuteNonQuery(); }
            public override object ExecuteScalar() { return command.ExecuteScalar(); }
            public override void Prepare() { command.Prepare(); }
            protected override DbParameter CreateDbParameter() { return command.CreateParameter(); }
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return command.ExecuteReader(behavior); }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    command.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
