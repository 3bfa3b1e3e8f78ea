/*
 * Reads the current user's permissions and employee link once, at construction, from one
 * connection, and exposes them as read-only properties. The checks use the user id, client number
 * and client year from the login info. The budget check depends on the admin result, so IsAdmin
 * must be set first.
 */
using System.Data.Common;
using Fennotor.WorkPlan;
using Fennotor.Connections.Uni;
using Fennotor.Connections;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Connections
{
	public class UniAccessInfo : IUniAccessInfo
	{
		private IConnectionFactory _connectionFactory;
		private IUniLoginInfo _uniLoginInfo;

		public bool IsAdmin { get; }
		public bool HasTimeregAllMenusAccess { get; }
		public bool HasBudgetAccess { get; }
		public int EmployeeRef { get; }
		public bool IsEmployeeLocked { get; }

		public UniAccessInfo(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
		{
			_connectionFactory = connectionFactory;
			_uniLoginInfo = uniLoginInfo;

			using(DbConnection connection = _connectionFactory.OpenConnection())
			{
				int clientNumber = _uniLoginInfo.ClientNo;
				int clientYear = _uniLoginInfo.ClientYear;
				int userId = _uniLoginInfo.UserId;
				
				// The query yields a row only when the user is in group 1, so any non-null scalar
				// means admin.
				IsAdmin = connection.ExecuteScalar(@"SELECT 1 WHERE EXISTS(SELECT * FROM uniadmin..adm_UGlink WHERE UserID = @0 AND GroupID = 1);", userId) != null;
				// If the user has no employee row the scalar is null and EmployeeRef falls back to
				// 0.
				EmployeeRef = (int?)connection.ExecuteScalar(@"SELECT TOP 1 EmployeeNumber FROM c..tl_Employee WHERE adm_UserRef = @0;", userId) ?? 0;
				// With no matching employee this falls back to false; TOP 1 without ORDER BY picks
				// an arbitrary row if several share the user reference.
				IsEmployeeLocked = (bool?)connection.ExecuteScalar(@"SELECT TOP 1 LockEmployeeToUser FROM c..tl_Employee WHERE adm_UserRef = @0;", userId) ?? false;

				// True when the ADM_ALL_MENUS task in module 4 is linked, for this client number
				// and year, to the user directly or to any group the user belongs to.
				HasTimeregAllMenusAccess = connection.ExecuteScalar(@"
SELECT 1 WHERE EXISTS(
	SELECT *
	FROM uniadmin..adm_TaskLink AS tl1
	INNER JOIN uniadmin..adm_Client AS client ON client.ID = tl1.ClientID
	WHERE client.Number = @0 AND client.Year = @1
		AND (tl1.UserID = @2 OR EXISTS(SELECT * FROM uniadmin..adm_UGlink AS ugl1 WHERE ugl1.UserID = @2 AND ugl1.GroupID = tl1.GroupID))
		AND tl1.TaskID = (SELECT t1.ID FROM uniadmin..adm_Task AS t1 WHERE t1.Module_ID = 4 AND t1.SYSNAME = 'ADM_ALL_MENUS')
);", clientNumber, clientYear, userId) != null;

				// Admins short-circuit to true without running the query; others need the
				// MW_WORKPLAN_BUDGET task linked the same way as the all-menus check.
				HasBudgetAccess = IsAdmin || connection.ExecuteScalar(@"
SELECT 1 WHERE EXISTS(
	SELECT *
	FROM uniadmin..adm_TaskLink AS tl1
	INNER JOIN uniadmin..adm_Client AS client ON client.ID = tl1.ClientID
	WHERE client.Number = @0 AND client.Year = @1
		AND (tl1.UserID = @2 OR EXISTS(SELECT * FROM uniadmin..adm_UGlink AS ugl1 WHERE ugl1.UserID = @2 AND ugl1.GroupID = tl1.GroupID))
		AND tl1.TaskID = (SELECT t1.ID FROM uniadmin..adm_Task AS t1 WHERE t1.Module_ID = 4 AND t1.SYSNAME = 'MW_WORKPLAN_BUDGET')
);", clientNumber, clientYear, userId) != null;
			}
		}
	}
}
