/*
 * Writes each error as one row in the MSLog table over a new connection opened and closed per
 * call. Each row carries the fixed agent id, the logged-in Uni user id and the server's current
 * time.
 */
using Fennotor.Connections;
using Fennotor.Connections.Extensions;
using IConnection = Fennotor.Connections.Sql.Databases.IConnection;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    public class MSLogErrorLogger : IErrorLogger
    {
        IConnectionFactory connectionFactory;
        IUniLoginInfo uniLoginInfo;
        int agentId;
        public MSLogErrorLogger(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
        {
            this.connectionFactory = connectionFactory;
            this.uniLoginInfo = uniLoginInfo;
            this.agentId = 600; // ExpensePlan   
        }

        public void Error(string message, string details)
        {
            // Exceptions from opening the connection or inserting are not caught and reach the
            // caller of Error.
            using (var connection = connectionFactory.CreateConnection())
            {
                connection.Open();
                // Parameters bind by position: @0 agentId, @1 user id, @2 message, @3 details;
                // Type is fixed at 3 for these rows.
                connection.ExecuteNonQuery(@"INSERT INTO t..MSLog (AgentID, AdmUserRef, Message, Description, Type, LogDate) VALUES (@0, @1, @2, @3, 3, GETDATE());", 
                        agentId, 
                        uniLoginInfo.UserId, 
                        message,
                        details);
            }
        }
    }
}
