/*
 * Turns open plan rows into hours through a row finalizer, for a period and optionally one order
 * or employee. Preview loads the candidate rows. FinalizeRows takes a snapshot of them and runs
 * the finalizer row by row on a background task, while IsBusy, RowsGenerated and StatusText report
 * progress. The date range can be stored in and restored from the settings store. Cancel signals
 * the running loop, and every run, even one that fails, is logged with the number of rows it
 * finalized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main.UserActions;
using Fennotor.WorkPlan.UserInterfaces.Main.Services;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// Finalizes the open plan rows of a period (optionally of one order or employee) into hours.
    /// Rows without an order are left out unless workplan.allow_finalizing_orderless_rows is set.
    /// </summary>
    public class FinalizeViewModel : ViewModelBase
    {
        /// <summary>
        /// Category under which the date selection is stored in the settings store.
        /// </summary>
        private const string GSCategory = "WorkPlanFinalizeView";

        private readonly IConnectionFactory connectionFactory;
        private readonly IWorkPlanRowFinalizer finalizer;
        private readonly IGSettingsRepository gsettings;
        private readonly ISettingsRepository settings;
        private readonly IUserActionLogger userActionLogger;
        /// <summary>
        /// A new token source is created for each run; Cancel acts on the latest one.
        /// </summary>
        private CancellationTokenSource cancellation;
        private DateTime fromDate = DateTime.Today;
        private DateTime toDate = DateTime.Today;
        private IList<FinalizeRow> rows = new List<FinalizeRow>();
        private bool isBusy;
        private int rowsGenerated;
        private string statusText;

        public FinalizeViewModel(IConnectionFactory connectionFactory, IWorkPlanRowFinalizer finalizer, IGSettingsRepository gsettings,
            ISettingsRepository settings, IUserActionLogger userActionLogger)
        {
            this.connectionFactory = connectionFactory;
            this.finalizer = finalizer;
            this.gsettings = gsettings;
            this.settings = settings;
            this.userActionLogger = userActionLogger;
        }

        public DateTime FromDate
        {
            get { return fromDate; }
            // The time part is dropped so that the BETWEEN in the query covers whole days.
            set { Set(ref fromDate, value.Date); }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set { Set(ref toDate, value.Date); }
        }

        /// <summary>
        /// 0 for every order.
        /// </summary>
        public int OrderRef { get; set; }

        /// <summary>
        /// 0 for every employee.
        /// </summary>
        public int EmployeeRef { get; set; }

        public IList<FinalizeRow> Rows
        {
            get { return rows; }
            private set { Set(ref rows, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            private set { Set(ref isBusy, value); }
        }

        public int RowsGenerated
        {
            get { return rowsGenerated; }
            private set { Set(ref rowsGenerated, value); }
        }

        public string StatusText
        {
            get { return statusText; }
            private set { Set(ref statusText, value); }
        }

        public void LoadDateSelection()
        {
            // A stored value that cannot be converted falls back to today.
            FromDate = gsettings.Get(GSCategory, "FromDate").TryTo(DateTime.Today);
            ToDate = gsettings.Get(GSCategory, "ToDate").TryTo(DateTime.Today);
        }

        public void SaveDateSelection()
        {
            // Dates are written as invariant yyyy-MM-dd, so reading them back does not depend on
            // the user's culture.
            gsettings.Set(GSCategory, "FromDate", FromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            gsettings.Set(GSCategory, "ToDate", ToDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        public void Preview()
        {
            // The orderless filter is applied in memory after the query, not in SQL.
            var allowOrderless = settings.GetBool("workplan.allow_finalizing_orderless_rows");
            using (var connection = connectionFactory.OpenConnection())
            {
                // Only unfinalized rows with a non-zero amount are read. An OrderRef or
                // EmployeeRef of 0 turns its filter off. A row without a description shows the
                // plan's description.
                Rows = connection.Query<FinalizeRow>(@"SELECT r.Id AS RowId, r.[Date], wp.EmployeeRef, wp.OrderRef, wp.HourActivityRef, r.Amount, r.FromTime, r.ToTime, ISNULL(r.Description, wp.Description) AS Description
FROM t.[WorkPlan].[Rows] AS r INNER JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef
WHERE r.IsFinalized = 0 AND r.Amount <> 0 AND r.[Date] BETWEEN @FromDate AND @ToDate
    AND (@OrderRef = 0 OR wp.OrderRef = @OrderRef) AND (@EmployeeRef = 0 OR wp.EmployeeRef = @EmployeeRef)
ORDER BY r.[Date], wp.EmployeeRef, r.FromTime;", new { FromDate, ToDate, OrderRef, EmployeeRef })
                    .Where(r => allowOrderless || r.OrderRef != 0).ToList();
            }
        }

        /// <summary>
        /// Finalizes the previewed rows (previewing first when there are none) on a worker thread;
        /// Cancel stops before the next row. The run is logged with its row count.
        /// </summary>
        public Task FinalizeRows()
        {
            // A call made while a run is in progress returns at once and starts nothing.
            if (IsBusy)
                return Task.CompletedTask;
            if (Rows.Count == 0)
                Preview();

            // The snapshot keeps the loop independent of later changes to Rows.
            var pending = Rows.ToList();
            // The log text gives both dates as yyyy-MM-dd, then the order and employee numbers,
            // where 0 means all.
            var description = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd} - {1:yyyy-MM-dd}, order {2}, employee {3}", FromDate, ToDate, OrderRef, EmployeeRef);
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            IsBusy = true;
            StatusText = null;
            return Task.Run(() =>
            {
                var count = 0;
                try
                {
                    // TakeWhile checks the token before each row, so the row in progress always
                    // finishes.
                    foreach (var row in pending.TakeWhile(r => !token.IsCancellationRequested))
                    {
                        // A row is counted and marked only when the finalizer returns true.
                        if (finalizer.Finalize(row.RowId))
                        {
                            row.IsFinalized = true;
                            count++;
                            // RowsGenerated adds up over all runs, and it is set from the worker
                            // thread.
                            RowsGenerated++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the loop. Rows finalized before it stay marked and
                    // counted.
                    StatusText = ex.Message;
                }
                finally
                {
                    // Logging and clearing IsBusy run after success, cancellation and failure
                    // alike.
                    userActionLogger.UserAction(new MassGenerateHoursUserAction(count, description));
                    IsBusy = false;
                }
            });
        }

        public void Cancel()
        {
            // Before the first run there is nothing to cancel.
            cancellation?.Cancel();
        }

        public class FinalizeRow : ViewModelBase
        {
            private bool isFinalized;

            public int RowId { get; set; }
            public DateTime Date { get; set; }
            public int EmployeeRef { get; set; }
            public int OrderRef { get; set; }
            public int HourActivityRef { get; set; }
            public decimal Amount { get; set; }
            public DateTime FromTime { get; set; }
            public DateTime ToTime { get; set; }
            public string Description { get; set; }

            public bool IsFinalized
            {
                get { return isFinalized; }
                set { Set(ref isFinalized, value); }
            }
        }
    }
}
