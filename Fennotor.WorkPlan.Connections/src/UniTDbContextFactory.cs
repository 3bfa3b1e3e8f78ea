/*
 * Builds contexts for the client's "unit_" database, passing along the current user id. The
 * connection string is derived once in the constructor, while the user id is read from the login
 * info on each Create call.
 */
using System.Data.Common;
using System.Data.SqlClient;

using Fennotor.Connections;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.UniT;

namespace Fennotor.WorkPlan.Connections
{
	public class UniTDbContextFactory : IFactory<UniTDbContext>
	{
		private string connectionString;
		private readonly IUniLoginInfo uniLoginInfo;
		public UniTDbContextFactory(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
		{
			// Kept so that Create can pick up the user id each time it runs.
			this.uniLoginInfo = uniLoginInfo;
			using(DbConnection connection = connectionFactory.CreateConnection())
			{
				SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connection.ConnectionString);
				csb.InitialCatalog = string.Format("unit_{0}", uniLoginInfo.ClientNo);
				connectionString = csb.ToString();
			}
		}

		public UniTDbContext Create()
		{
			// Each context gets the same stored string but whatever user id the login info reports
			// at that moment.
			return new UniTDbContext(connectionString, uniLoginInfo.UserId);
		}
	}
}
