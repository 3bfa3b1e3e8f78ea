/*
 * Records user actions in the same MSLog table as the error logger, one row per call over its own
 * short-lived connection, with Type 1 instead of 3 and no Description column.
 */
using Fennotor.Connections;
using Fennotor.Connections.Extensions;
using IConnection = Fennotor.Connections.Sql.Databases.IConnection;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    public class MSLogUserActionLogger : IUserActionLogger
    {
        IConnectionFactory connectionFactory;
        IUniLoginInfo uniLoginInfo;
        int agentId;

        public MSLogUserActionLogger(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
        {
            this.connectionFactory = connectionFactory;
            this.uniLoginInfo = uniLoginInfo;
            this.agentId = 600; // ExpensePlan         
        }

        public void UserAction(IUserAction userAction)
        {
            // Only the action's Description is stored, and it goes into the row's Message column.
            var message = userAction.Description;
            using (var connection = connectionFactory.CreateConnection())
            {
                connection.Open();
                // Failures propagate to the caller; the user id is read from IUniLoginInfo afresh
                // on each call.
                connection.ExecuteNonQuery(@"INSERT INTO t..MSLog (AgentID, AdmUserRef, Message, Type, LogDate) VALUES (@0, @1, @2, 1, GETDATE());", agentId, uniLoginInfo.UserId, message);
            }
        }
    }
}
