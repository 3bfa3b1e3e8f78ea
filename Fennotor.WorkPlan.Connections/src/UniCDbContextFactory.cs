/*
 * Builds contexts for the client's "uni_" database, unlike the "unit_" catalog the other factories
 * use. The constructor derives the connection string once from a borrowed connection, e.g.
 * ClientNo 42 gives catalog "uni_42". Create returns a new context over it.
 */
using System.Data.Common;
using System.Data.SqlClient;

using Fennotor.Connections;
using Fennotor.WorkPlan.Data.EFModels.UniC;

namespace Fennotor.WorkPlan.Connections
{
	public class UniCDbContextFactory : IFactory<UniCDbContext>
	{
		private string connectionString;
		public UniCDbContextFactory(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
		{
			using(DbConnection connection = connectionFactory.CreateConnection())
			{
				SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connection.ConnectionString);
				csb.InitialCatalog = string.Format("uni_{0}", uniLoginInfo.ClientNo);
				connectionString = csb.ToString();
			}
		}

		public UniCDbContext Create()
		{
			return new UniCDbContext(connectionString);
		}
	}
}
