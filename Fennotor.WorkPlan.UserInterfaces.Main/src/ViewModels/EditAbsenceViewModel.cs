/*
 * Lists an employee's absence rows in a date range and moves the open ones to another hour
 * activity. Refresh reads rows from plans of type 10 with plain SQL. MovePeriod asks through
 * MovePeriodPrompt for a period and activity and then calls MoveAbsence. MoveAbsence works through
 * the entity model: it gives each affected absence plan a new twin plan on the new activity, moves
 * the open rows to it, saves, and cleans up the absence rows. After the move the list is reloaded,
 * and RowsMoved keeps a running total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dapper;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Prompts;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// An employee's absence rows in a period; the open ones of a chosen period can be moved to
    /// another hour activity.
    /// </summary>
    public class EditAbsenceViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private IList<AbsenceRow> rows = new List<AbsenceRow>();

        public EditAbsenceViewModel(IConnectionFactory connectionFactory, IWorkPlanDbSource workPlanDbSource)
        {
            this.connectionFactory = connectionFactory;
            this.workPlanDbSource = workPlanDbSource;
            // The command parameter is ignored.
            MovePeriodCommand = new DelegateCommand(o => MovePeriod());
        }

        public int EmployeeRef { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public AbsenceRow CurrentRow { get; set; }
        public int RowsMoved { get; private set; }
        /// <summary>
        /// MovePeriodPrompt must be set before MovePeriod runs.
        /// </summary>
        public IPrompt<EditAbsenceMovePeriodPromptArgs> MovePeriodPrompt { get; set; }
        public ICommand MovePeriodCommand { get; }

        public IList<AbsenceRow> Rows
        {
            get { return rows; }
            private set { Set(ref rows, value); }
        }

        public void Refresh()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // Both finalized and open rows are listed. Any non-zero IsFinalized value becomes
                // true.
                Rows = connection.Query<AbsenceRow>(@"SELECT r.Id AS RowId, r.[Date], r.Amount, wp.OrderRef, wp.HourActivityRef, CAST(CASE WHEN r.IsFinalized = 0 THEN 0 ELSE 1 END AS BIT) AS IsFinalized
FROM t.[WorkPlan].[Rows] AS r INNER JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef
WHERE wp.[Type] = 10 AND wp.EmployeeRef = @EmployeeRef AND r.[Date] BETWEEN @FromDate AND @ToDate
ORDER BY r.[Date];", new { EmployeeRef, FromDate = FromDate.Date, ToDate = ToDate.Date }).ToList();
            }
        }

        /// <summary>
        /// Asks for the period and hour activity, starting from the shown period and the current
        /// row's activity, then moves the rows.
        /// </summary>
        public void MovePeriod()
        {
            // With no current row, the prompt starts with activity 0.
            var args = new EditAbsenceMovePeriodPromptArgs { FromDate = FromDate, ToDate = ToDate, HourActivityRef = CurrentRow?.HourActivityRef ?? 0 };
            MovePeriodPrompt.Prompt(args);
            // A cancelled prompt, or one with no activity chosen, changes nothing.
            if (args.Cancel || args.HourActivityRef <= 0)
                return;
            // Refresh reloads the shown FromDate to ToDate range, not the period entered in the
            // prompt.
            RowsMoved += MoveAbsence(args.FromDate, args.ToDate, args.HourActivityRef);
            Refresh();
        }

        /// <summary>
        /// Each absence plan gives its open rows of the period to a new absence plan like it, but on
        /// the given hour activity; plans left empty are cleaned up.
        /// </summary>
        public int MoveAbsence(DateTime fromDate, DateTime toDate, int hourActivityRef)
        {
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                // Rows already on the target activity are excluded. Only unfinalized rows of the
                // employee's absence plans within the inclusive date range are taken.
                var moved = db.UniT.WorkPlanRows
                    .Where(r => r.WorkPlan.Type == (int)WorkPlanRegType.Absence && r.WorkPlan.EmployeeRef == EmployeeRef && r.WorkPlan.HourActivityRef != hourActivityRef)
                    .Where(r => r.IsFinalized == 0 && r.Date >= fromDate.Date && r.Date <= toDate.Date)
                    .ToList();
                // Rows are grouped by their plan entity, so each source plan gets exactly one new
                // plan.
                foreach (var group in moved.GroupBy(r => r.WorkPlan).ToList())
                {
                    var source = group.Key;
                    // The new plan copies the employee, order, customer, reference and the ten
                    // dimensions from its source; only the hour activity differs.
                    var target = db.InsertWorkPlan(WorkPlanRegType.Absence, source.Description);
                    target.EmployeeRef = source.EmployeeRef;
                    target.OrderRef = source.OrderRef;
                    target.CustomerRef = source.CustomerRef;
                    target.HourActivityRef = hourActivityRef;
                    target.Reference = source.Reference;
                    target.Dim1 = source.Dim1;
                    target.Dim2 = source.Dim2;
                    target.Dim3 = source.Dim3;
                    target.Dim4 = source.Dim4;
                    target.Dim5 = source.Dim5;
                    target.Dim6 = source.Dim6;
                    target.Dim7 = source.Dim7;
                    target.Dim8 = source.Dim8;
                    target.Dim9 = source.Dim9;
                    target.Dim10 = source.Dim10;
                    // The new plan spans only the moved rows. For example, rows on the 3rd, 4th
                    // and 9th give StartDate the 3rd and EndDate the 9th.
                    target.StartDate = group.Min(r => r.Date);
                    target.EndDate = group.Max(r => r.Date);
                    foreach (var row in group)
                        row.WorkPlan = target;
                }
                // Saving before the cleanup lets the cleanup see source plans that no longer have
                // these rows.
                db.Save();
                db.CleanupAbsenceRows();
                // The return value counts rows, not plans.
                return moved.Count;
            }
        }

        public class AbsenceRow
        {
            public int RowId { get; set; }
            public DateTime Date { get; set; }
            public decimal Amount { get; set; }
            public int OrderRef { get; set; }
            public int HourActivityRef { get; set; }
            public bool IsFinalized { get; set; }
        }
    }
}
