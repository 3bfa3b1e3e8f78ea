/*
 * Writes a work plan id and a date range as a new row in the WorkPlanOccurrenceQueue table. It
 * uses a single INSERT ... SELECT, so the checks and the insert happen in one statement.
 */
using System;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Services
{
    public class WorkPlanOccurrenceQueueService
    {
        #region Fields

        private IConnectionFactory connectionFactory;
        private IErrorLogger errorLogger;

        #endregion

        #region Constructors

        public WorkPlanOccurrenceQueueService(IConnectionFactory connectionFactory, IErrorLogger errorLogger)
        {
            this.connectionFactory = connectionFactory;
            this.errorLogger = errorLogger;
        }

        #endregion

        #region Methods

        public void Queue(Int32 workPlanId, DateTime startDate, DateTime endDate)
        {
            // A row is added only if the work plan exists and no row with Status 0 for it already
            // spans the whole range. For example, an existing 1–31 January row blocks a request
            // for 5–10 January but not one for 25 January–5 February.
            connectionFactory.ExecuteNonQuery(@"
INSERT INTO t..WorkPlanOccurrenceQueue (WorkPlanRef, StartDate, EndDate, CreatedDate)
SELECT @0, @1, @2, GETDATE()
WHERE EXISTS(SELECT * FROM t..WorkPlan WHERE ID = @0)
AND NOT EXISTS(SELECT * FROM t..WorkPlanOccurrenceQueue WHERE WorkPlanRef = @0 AND Status = 0 AND StartDate <= @1 AND EndDate >= @2);",
                workPlanId, startDate, endDate);
        }

        #endregion
    }
}
