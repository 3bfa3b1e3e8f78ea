/*
 * Lists the open, unfinalized deviation rows of one work plan within a date range, and acts on the
 * rows the user has checked. Refresh fills DeviationRows from WorkPlanRef, FromDate and ToDate, so
 * those must be set first. The three actions then work only on the checked rows. They revert
 * deviations, create absence rows or unlink absence rows through a work plan database opened per
 * call, and log each change as a user action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.UserActions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The open deviation rows of one rule plan in a period: reverting them deletes their
    /// additions too, and absence can be added to or removed from them.
    /// </summary>
    public class DeleteDeviationsAdditionsInPeriodViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IUserActionLogger userActionLogger;
        private IList<DeviationRow> deviationRows = new List<DeviationRow>();

        public DeleteDeviationsAdditionsInPeriodViewModel(IConnectionFactory connectionFactory, IWorkPlanDbSource workPlanDbSource, IUserActionLogger userActionLogger)
        {
            this.connectionFactory = connectionFactory;
            this.workPlanDbSource = workPlanDbSource;
            this.userActionLogger = userActionLogger;
        }

        /// <summary>
        /// Refresh uses WorkPlanRef, FromDate and ToDate; EmployeeRef is used only when absence
        /// rows are created.
        /// </summary>
        public int WorkPlanRef { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public int EmployeeRef { get; set; }

        public IList<DeviationRow> DeviationRows
        {
            get { return deviationRows; }
            private set { Set(ref deviationRows, value); }
        }

        /// <summary>
        /// SelectedRows is evaluated lazily on every enumeration. The actions take a ToList
        /// snapshot first, so the set of rows stays fixed while the database changes.
        /// </summary>
        public IEnumerable<DeviationRow> SelectedRows => DeviationRows.Where(r => r.IsSelected);

        public void Refresh()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // Only rows with Status 1 that are not finalized and fall within the inclusive
                // date range are read. The left joins leave RuleAmount null for a row without a
                // rule link. HasAbsence is cast to BIT so it maps to bool, and Additions counts
                // the row's addition links.
                DeviationRows = connection.Query<DeviationRow>(@"SELECT r.Id AS RowId, r.[Date], r.FromTime, r.ToTime, r.Amount, ru.Amount AS RuleAmount,
    CAST(CASE WHEN EXISTS(SELECT * FROM t.[WorkPlan].[AbsenceLinks] WHERE DeviationRowRef = r.Id) THEN 1 ELSE 0 END AS BIT) AS HasAbsence,
    (SELECT COUNT(*) FROM t.[WorkPlan].[AdditionLinks] WHERE DeviationRowRef = r.Id) AS Additions
FROM t.[WorkPlan].[Rows] AS r
LEFT JOIN t.[WorkPlan].[RuleLinks] AS rl ON rl.RowRef = r.Id
LEFT JOIN t.[WorkPlan].[Rules] AS ru ON ru.Id = rl.RuleRef
WHERE r.WorkPlanRef = @WorkPlanRef AND r.[Status] = 1 AND r.IsFinalized = 0 AND r.[Date] BETWEEN @FromDate AND @ToDate
ORDER BY r.[Date];", new { WorkPlanRef, FromDate = FromDate.Date, ToDate = ToDate.Date }).ToList();
            }
        }

        public void DeleteSelectedDeviations()
        {
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                foreach (var row in SelectedRows.ToList())
                {
                    // Each row is reverted before its delete action is logged under the same row
                    // id. DeviationRows is not reloaded here, so the caller must call Refresh to
                    // see the result.
                    db.RevertDeviation(row.RowId);
                    userActionLogger.UserAction(new DeleteDeviationUserAction(row.RowId));
                }
            }
        }

        /// <summary>
        /// Gives each checked row without absence an absence row for EmployeeRef, on the order and
        /// hour activity that fillParameters sets.
        /// </summary>
        public void AddAbsenceForSelected(Action<AbsenceParameters> fillParameters)
        {
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                var absenceRows = new List<Data.EFModels.WorkPlan.WorkPlanRow>();
                // Rows that already have absence are skipped. A new AbsenceParameters is filled
                // for each row, so the callback can give each row different values.
                foreach (var row in SelectedRows.Where(r => !r.HasAbsence).ToList())
                {
                    var parameters = new AbsenceParameters();
                    fillParameters(parameters);
                    absenceRows.Add(db.CreateAbsenceRow(row.RowId, EmployeeRef, parameters.OrderRef, parameters.HourActivityRef));
                    // Saved at once, so the next row finds an absence plan made here.
                    db.Save();
                }
                // Recalculation and logging wait until every link exists. Distinct makes sure that
                // an absence row returned for more than one deviation row is recalculated and
                // logged only once.
                foreach (var absenceRowId in absenceRows.Select(r => r.Id).Distinct())
                {
                    db.RecalculateAbsenceRow(absenceRowId);
                    userActionLogger.UserAction(new CreateAbsenceUserAction(absenceRowId));
                }
            }
        }

        public void RemoveAbsenceForSelected()
        {
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                foreach (var row in SelectedRows.Where(r => r.HasAbsence).ToList())
                {
                    List<int> absenceRowIds;
                    // The linked absence row ids are read before the link is removed, because the
                    // query would find nothing afterwards. They are needed only for the delete log
                    // entries.
                    using (var connection = connectionFactory.OpenConnection())
                        absenceRowIds = connection.Query<int>("SELECT AbsenceRowRef FROM t.[WorkPlan].[AbsenceLinks] WHERE DeviationRowRef = @RowId;", new { row.RowId }).ToList();
                    db.RemoveDeviationAbsenceRowLink(row.RowId);
                    foreach (var absenceRowId in absenceRowIds)
                        userActionLogger.UserAction(new DeleteAbsenceUserAction(absenceRowId));
                }
                // Cleanup runs once, after all selected links are gone.
                db.CleanupAbsenceRows();
            }
        }

        /// <summary>
        /// OrderRef and HourActivityRef default to 0 if the callback leaves them unset.
        /// </summary>
        public class AbsenceParameters
        {
            public int OrderRef { get; set; }
            public int HourActivityRef { get; set; }
        }

        public class DeviationRow : ViewModelBase
        {
            private bool isSelected;

            public int RowId { get; set; }
            public DateTime Date { get; set; }
            public DateTime FromTime { get; set; }
            public DateTime ToTime { get; set; }
            public decimal Amount { get; set; }
            public decimal? RuleAmount { get; set; }
            public bool HasAbsence { get; set; }
            public int Additions { get; set; }

            public bool IsSelected
            {
                get { return isSelected; }
                set { Set(ref isSelected, value); }
            }
        }
    }
}
