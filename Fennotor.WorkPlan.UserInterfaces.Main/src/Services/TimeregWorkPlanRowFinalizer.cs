using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main.UserActions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Services
{
    public interface IWorkPlanRowFinalizer
    {
        /// <summary>
        /// False when the row was already finalized (or is missing).
        /// </summary>
        bool Finalize(int workPlanRowId);
    }

    /// <summary>
    /// Hands a plan row to the ERP's time registration as one pending hour line in
    /// t..Import_TransMain under the work plan's import agent, where the ERP's hour import picks it
    /// up, and locks the row.
    /// </summary>
    public class TimeregWorkPlanRowFinalizer : IWorkPlanRowFinalizer
    {
        public const int ImportAgentRef = 600;

        private const string FinalizeSql = @"SET XACT_ABORT ON;
BEGIN TRANSACTION;
UPDATE t.[WorkPlan].[Rows] SET IsFinalized = 1, LastEdit = GETDATE() WHERE Id = @0 AND IsFinalized = 0;
IF @@ROWCOUNT = 1
    INSERT INTO t..Import_TransMain (ImportAgentRef, ExternalRef, EmployeeRef, [Date], ActivitiesRef, OrderRef, Amount, FromTime, ToTime, Description, Dim1, Dim2, Dim3, Dim4)
    SELECT @1, r.Id, wp.EmployeeRef, r.[Date], wp.HourActivityRef, wp.OrderRef, r.Amount, r.FromTime, r.ToTime, ISNULL(r.Description, wp.Description), wp.Dim1, wp.Dim2, wp.Dim3, wp.Dim4
    FROM t.[WorkPlan].[Rows] AS r INNER JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef
    WHERE r.Id = @0;
COMMIT TRANSACTION;";

        private readonly IConnectionFactory connectionFactory;
        private readonly IUserActionLogger userActionLogger;

        public TimeregWorkPlanRowFinalizer(IConnectionFactory connectionFactory, IUserActionLogger userActionLogger)
        {
            this.connectionFactory = connectionFactory;
            this.userActionLogger = userActionLogger;
        }

        public bool Finalize(int workPlanRowId)
        {
            if (connectionFactory.ExecuteNonQuery(FinalizeSql, workPlanRowId, ImportAgentRef) == 0)
                return false;
            userActionLogger.UserAction(new GenerateRowUserAction(workPlanRowId));
            return true;
        }
    }
}
