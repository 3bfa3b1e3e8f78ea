/*
 * Adapts the injected Uni connection factory to IConnectionFactory, handing each CreateConnection
 * call straight through to it.
 */
using System.Data.Common;

using Fennotor.Connections;
using Fennotor.Connections.Uni;

namespace Fennotor.WorkPlan.Connections
{
	public class ConnectionFactory : IConnectionFactory
	{
		private IFennotorUniConnectionFactory uniConnectionFactory;
		public	ConnectionFactory(IFennotorUniConnectionFactory uniConnectionFactory)
		{
			this.uniConnectionFactory = uniConnectionFactory;
		}

		public DbConnection CreateConnection()
		{
			// Returns whatever the Uni factory gives, unopened as far as this code goes.
			return uniConnectionFactory.CreateConnection();
		}
	}
}
