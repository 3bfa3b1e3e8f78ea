/*
 * At startup, gives every row in t.[WorkPlan].[Rows] that lacks an approval record a default one:
 * unconfirmed, unapproved, zero statuses, no confirmation date, last edited now in UTC.
 */
using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.WorkAssignment
{
    public class WorklistStartupProcedures
    {
        private readonly IConnectionFactory connectionFactory;

        public WorklistStartupProcedures(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public void RunStartupProcedures()
        {
            InsertMissingApproval();
        }

        private void InsertMissingApproval()
        {
            // NOT EXISTS skips rows that already have an approval, so repeated runs add nothing
            // new.
            var sqlQuery = @"
INSERT INTO t.[WorkPlan].[Approval]
           ([RowId]
           ,[IsConfirmed]
           ,[ConfirmationDate]
           ,[ConfirmedByUserId]
           ,[IsApproved]
           ,[EmployeeApprovalStatus]
           ,[CompanyApprovalStatus]
           ,[LastEdit])
SELECT Id
    , 0
    , NULL
    , 0
    , 0
    , 0
    , 0
    , GETUTCDATE()
FROM t.[WorkPlan].[Rows] AS wpr
WHERE NOT EXISTS(SELECT * FROM t.[WorkPlan].[Approval] WHERE RowId = wpr.Id);
";

            // The using block disposes the connection even if the insert throws.
            using (var dbConnection = connectionFactory.CreateConnection())
            {
                dbConnection.Open();

                dbConnection.ExecuteNonQuery(sqlQuery);
            }
        }
    }
}
