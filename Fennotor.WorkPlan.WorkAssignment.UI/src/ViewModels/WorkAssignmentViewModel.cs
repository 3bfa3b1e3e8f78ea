/*
 * Loads the work plan rows that are not yet finalized, each joined to its work plan and its
 * approval record, for a grid to show, and approves the rows the user has checked. The caller sets
 * the From/To bounds and then calls Refresh, which runs one query with the twelve bounds as
 * positional parameters, builds a WorkAssignmentViewRow per result row and replaces
 * WorkAssignments in one step. That replacement also raises the change notice for Remarks.
 * ApproveCommand runs ApproveSelected, which writes one update per checked, unapproved row and
 * then calls Refresh, so the list always reflects the database again afterwards. CloseCommand and
 * RefreshCommand are not created here but assigned from outside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Fennotor.Common.Utils.WPF;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.WorkAssignment.UI.ViewModels
{
    /// <summary>
    /// The open (not finalized) plan rows with their approval, filtered by employee, order and
    /// Dim1-Dim4 ranges; an empty bound is left out.
    /// </summary>
    public class WorkAssignmentViewModel : INotifyPropertyChanged
    {
        private const string RowsSql = @"SELECT r.Id, r.[Date], wp.EmployeeRef, wp.OrderRef, wp.HourActivityRef, r.Amount, r.FromTime, r.ToTime, r.Description, a.IsConfirmed, a.IsApproved
FROM t.[WorkPlan].[Rows] AS r
INNER JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef
INNER JOIN t.[WorkPlan].[Approval] AS a ON a.RowId = r.Id
WHERE r.IsFinalized = 0
  AND (@0 IS NULL OR wp.EmployeeRef >= @0) AND (@1 IS NULL OR wp.EmployeeRef <= @1)
  AND (@2 IS NULL OR wp.OrderRef >= @2) AND (@3 IS NULL OR wp.OrderRef <= @3)
  AND (@4 IS NULL OR wp.Dim1 >= @4) AND (@5 IS NULL OR wp.Dim1 <= @5)
  AND (@6 IS NULL OR wp.Dim2 >= @6) AND (@7 IS NULL OR wp.Dim2 <= @7)
  AND (@8 IS NULL OR wp.Dim3 >= @8) AND (@9 IS NULL OR wp.Dim3 <= @9)
  AND (@10 IS NULL OR wp.Dim4 >= @10) AND (@11 IS NULL OR wp.Dim4 <= @11)
ORDER BY r.[Date], wp.EmployeeRef, r.FromTime;";

        /// <summary>
        /// Serves both to open the reading connection in Refresh and to run each approval update in
        /// ApproveSelected.
        /// </summary>
        private readonly IConnectionFactory connectionFactory;
        /// <summary>
        /// Starts as an empty list rather than null, because Remarks calls Where on it and would
        /// throw if it were bound before the first Refresh.
        /// </summary>
        private IList<WorkAssignmentViewRow> workAssignments = new List<WorkAssignmentViewRow>();
        private bool isGroupByVisible;
        private bool isFilterRowVisible;
        private ICommand closeCommand;
        private ICommand refreshCommand;

        public WorkAssignmentViewModel(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            // Created once here; the command parameter is ignored and the command always acts on
            // the current checked rows.
            ApproveCommand = new DelegateCommand(o => ApproveSelected());
        }

        /// <summary>
        /// A null bound means no limit on that side. These setters raise no change notice, and the
        /// values are read only when Refresh runs, so changing them does not reload anything.
        /// </summary>
        public int? FromEmployee { get; set; }
        public int? ToEmployee { get; set; }
        public int? FromOrder { get; set; }
        public int? ToOrder { get; set; }
        public int? FromDim1 { get; set; }
        public int? ToDim1 { get; set; }
        public int? FromDim2 { get; set; }
        public int? ToDim2 { get; set; }
        public int? FromDim3 { get; set; }
        public int? ToDim3 { get; set; }
        public int? FromDim4 { get; set; }
        public int? ToDim4 { get; set; }

        public IList<WorkAssignmentViewRow> WorkAssignments
        {
            get { return workAssignments; }
            // The setter is private so that only Refresh replaces the list. Remarks is computed
            // from the list on every read, so the extra notice is what makes a bound remarks view
            // requery. Editing a Description on an existing row does not raise it.
            private set { workAssignments = value; OnPropertyChanged(); OnPropertyChanged(nameof(Remarks)); }
        }

        /// <summary>
        /// The listed rows that carry a description.
        /// </summary>
        public IEnumerable<WorkAssignmentViewRow> Remarks => workAssignments.Where(r => !string.IsNullOrWhiteSpace(r.Description)).ToList();

        public bool IsGroupByVisible
        {
            get { return isGroupByVisible; }
            set { isGroupByVisible = value; OnPropertyChanged(); }
        }

        public bool IsFilterRowVisible
        {
            get { return isFilterRowVisible; }
            set { isFilterRowVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Assigned after construction by the code that hosts this view model; the change notice
        /// lets a button that is already bound pick up the new command.
        /// </summary>
        public ICommand CloseCommand
        {
            get { return closeCommand; }
            set { closeCommand = value; OnPropertyChanged(); }
        }

        public ICommand RefreshCommand
        {
            get { return refreshCommand; }
            set { refreshCommand = value; OnPropertyChanged(); }
        }

        public ICommand ApproveCommand { get; }

        /// <summary>
        /// Rows are gathered in a local list and assigned only at the end. If the query or a read
        /// throws, the previous list stays in place and no notice is raised. The nested usings
        /// dispose the reader before the connection.
        /// </summary>
        public void Refresh()
        {
            var rows = new List<WorkAssignmentViewRow>();
            using (var connection = connectionFactory.OpenConnection())
            using (var reader = connection.ExecuteReader(RowsSql, FromEmployee, ToEmployee, FromOrder, ToOrder, FromDim1, ToDim1, FromDim2, ToDim2, FromDim3, ToDim3, FromDim4, ToDim4))
            {
                while (reader.Read())
                {
                    // The ordinals follow the column order of RowsSql. Only Description is checked
                    // for NULL; a NULL in any other column makes its typed getter throw, which
                    // ends Refresh without replacing the list.
                    rows.Add(new WorkAssignmentViewRow
                    {
                        RowId = reader.GetInt32(0),
                        Date = reader.GetDateTime(1),
                        EmployeeRef = reader.GetInt32(2),
                        OrderRef = reader.GetInt32(3),
                        HourActivityRef = reader.GetInt32(4),
                        Amount = reader.GetDecimal(5),
                        FromTime = reader.GetDateTime(6),
                        ToTime = reader.GetDateTime(7),
                        Description = reader.IsDBNull(8) ? null : reader.GetString(8),
                        IsConfirmed = reader.GetBoolean(9),
                        IsApproved = reader.GetBoolean(10)
                    });
                }
            }
            // Every new row has IsSelected false, so any checks the user made are lost on each
            // reload.
            WorkAssignments = rows;
        }

        /// <summary>
        /// Marks the checked rows approved and refreshes the list.
        /// </summary>
        public void ApproveSelected()
        {
            // Rows that are already approved are skipped: with three rows checked, one of them
            // approved, two updates run. Each update is its own call. If one throws, the earlier
            // updates stay written and Refresh is not reached.
            foreach (var row in WorkAssignments.Where(r => r.IsSelected && !r.IsApproved))
            {
                connectionFactory.ExecuteNonQuery("UPDATE t.[WorkPlan].[Approval] SET IsApproved = 1, LastEdit = GETUTCDATE() WHERE RowId = @0;", row.RowId);
            }
            // Reloading picks up the new IsApproved values from the database and clears the
            // checks.
            Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With CallerMemberName, a call from a property setter sends that property's name without
        /// spelling it out.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Holds one result row. Only IsSelected raises a change notice; the other properties are
        /// set once by Refresh and never stored back. IsSelected is the user's check mark and lives
        /// only in memory.
        /// </summary>
        public class WorkAssignmentViewRow : INotifyPropertyChanged
        {
            private bool isSelected;

            public int RowId { get; set; }
            public DateTime Date { get; set; }
            public int EmployeeRef { get; set; }
            public int OrderRef { get; set; }
            public int HourActivityRef { get; set; }
            public decimal Amount { get; set; }
            public DateTime FromTime { get; set; }
            public DateTime ToTime { get; set; }
            public string Description { get; set; }
            public bool IsConfirmed { get; set; }
            public bool IsApproved { get; set; }

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
