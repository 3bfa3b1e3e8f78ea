/*
 * Exposes the user id, client number and year straight from the connection info, and looks up the
 * user's name on first use. The name query opens its own connection from a fresh factory and
 * caches the result.
 */
using System.Data.Common;
using Fennotor.WorkPlan;
using Fennotor.Connections.Uni;
using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Connections
{
	public class UniLoginInfo : IUniLoginInfo
	{
		private IUniConnectionInfo uniConnectionInfo;
		private string userName;

		public UniLoginInfo(IUniConnectionInfo uniConnectionInfo)
		{
			this.uniConnectionInfo = uniConnectionInfo;
		}

		public int UserId { get { return uniConnectionInfo.UniUserId; } }
		public int ClientNo { get { return uniConnectionInfo.ClientNo; } }
		public int ClientYear { get { return uniConnectionInfo.ClientYear; } }
		public string UserName
		{
			get
			{
				// Only a non-null result is cached, so if no user row is found the query runs
				// again on every access.
				if(userName == null)
				{
					using(DbConnection connection = uniConnectionInfo.CreateConnectionFactory().CreateConnection())
					{
						connection.Open();
						// The "as string" cast leaves the name null if the scalar is not a string.
						userName = connection.ExecuteScalar("SELECT Name FROM uniadmin..adm_User WHERE ID = @0;", UserId) as string;
					}
				}
				return userName;
			}
		}
	}
}
