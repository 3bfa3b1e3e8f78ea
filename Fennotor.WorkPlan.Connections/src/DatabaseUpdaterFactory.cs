/*
 * Builds factories for a downgrader and an updater that each target the client's "unit_" database.
 * Both constructors derive one connection string up front by borrowing a connection's string and
 * swapping its catalog. Each Create call then reuses that string with the SqlClient provider name.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure;

using Fennotor.WorkPlan.Data;
using Fennotor.Connections;

namespace Fennotor.WorkPlan.Connections
{
	public class DatabaseDowngraderFactory : IFactory<IDatabaseDowngrader>
	{
		private string connectionString;
		/// <summary>
		/// The connection is only created to read its string and is disposed at once; server and
		/// credentials carry over unchanged.
		/// </summary>
		public DatabaseDowngraderFactory(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
		{
			using(DbConnection connection = connectionFactory.CreateConnection())
			{
				SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connection.ConnectionString);
				// For ClientNo 42 the catalog becomes "unit_42"; the client number is read once,
				// here, so later changes to it are not seen.
				csb.InitialCatalog = string.Format("unit_{0}", uniLoginInfo.ClientNo);
				connectionString = csb.ToString();
			}
		}

		public IDatabaseDowngrader Create()
		{
			// Each call returns a new downgrader over the same stored string.
			return new DatabaseDowngrader(new DbConnectionInfo(connectionString, "System.Data.SqlClient"));
		}
	}

	public class DatabaseUpdaterFactory : IFactory<IDatabaseUpdater>
	{
		private string connectionString;
		/// <summary>
		/// Same derivation as the downgrader factory, so both point at the same catalog.
		/// </summary>
		public DatabaseUpdaterFactory(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
		{
			using(DbConnection connection = connectionFactory.CreateConnection())
			{
				SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connection.ConnectionString);
				csb.InitialCatalog = string.Format("unit_{0}", uniLoginInfo.ClientNo);
				connectionString = csb.ToString();
			}
		}

		public IDatabaseUpdater Create()
		{
			return new DatabaseUpdater(new DbConnectionInfo(connectionString, "System.Data.SqlClient"));
		}
	}
}
