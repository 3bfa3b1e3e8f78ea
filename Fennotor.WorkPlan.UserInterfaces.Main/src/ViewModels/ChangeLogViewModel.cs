/*
 * Loads the audit entries of the work plans picked by the selection's group and week filters,
 * joins each entry with fields of its plan, and exposes them as a bindable collection of rows.
 * Refresh opens a database from the source, composes the plan filter, joins the change logs, lists
 * the result inside the using block, and then replaces Rows in one assignment, which raises a
 * single change notification. CurrentRow is held apart from Rows, and Refresh leaves it untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JetBrains.Annotations;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.Resources;
using System.Linq;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters;
using Fennotor.WorkPlan.Data.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// Read-only detail tab of audit entries. HasChanges always returns false, so there are no
    /// edits to save.
    /// </summary>
    public class ChangeLogViewModel : IDetailTabViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Readonly and set only in the constructor, so every Refresh creates its own database from
        /// the same source.
        /// </summary>
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly ISelection selection;
        private readonly IStringProvider strings;

        /// <summary>
        /// Null until the first Refresh, so a binding sees no collection until then.
        /// </summary>
        private ObservableCollection<ChangeLogRow> rows;
        public ObservableCollection<ChangeLogRow> Rows
        {
            get { return this.rows; }
            // Publicly settable, and compared by reference. Reassigning the same instance raises
            // nothing, and only a new collection re-notifies.
            set
            {
                if (Equals(this.rows, value))
                {
                    return;
                }
                this.rows = value;
                this.OnPropertyChanged(nameof(this.Rows));
            }
        }

        /// <summary>
        /// Null until a binding or caller sets it.
        /// </summary>
        private ChangeLogRow currentRow;
        public ChangeLogRow CurrentRow
        {
            get { return this.currentRow; }
            set
            {
                // ChangeLogRow does not override Equals, so this is reference equality. A
                // different row object with the same Id still counts as a new selection.
                if (Equals(this.currentRow, value))
                {
                    return;
                }
                this.currentRow = value;
                this.OnPropertyChanged(nameof(this.CurrentRow));
            }
        }

        /// <summary>
        /// Sets this tab's position relative to the other detail tabs, e.g. 10 for the budget tab.
        /// </summary>
        public int OrderPriority => 20;

        /// <summary>
        /// Looked up on each read but never announced, so a bound header keeps the text it first
        /// read.
        /// </summary>
        public string HeaderText =>
            strings.Get("workplan.changelog_details.tab_header");

        /// <summary>
        /// The dependencies are stored without null checks. A null source or selection only shows
        /// up when Refresh runs, and a null string provider only when HeaderText is read.
        /// </summary>
        public ChangeLogViewModel(IWorkPlanDbSource workPlanDbSource, ISelection selection, IStringProvider strings)
        {
            this.workPlanDbSource = workPlanDbSource;
            this.selection = selection;
            this.strings = strings;
        }

        #region Implementation of IDetailTabViewModel
        /// <summary>
        /// Always false, so a host that asks before switching tabs or closing never has anything
        /// from this tab to save.
        /// </summary>
        public bool HasChanges()
        {
            return false;
        }

        /// <summary>
        /// Left empty. Refresh is the only member here that touches the database.
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// The logged changes of the plans shown in the selected week, newest first.
        /// </summary>
        public void Refresh()
        {
            // The database object is disposed at the end of this block, which is why the query is
            // listed with ToList inside it.
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                // Opened before any query is built or run on it.
                db.Open();
                // This only composes the group and week filters. The plans are read when the join
                // below is listed.
                var plans = db.UniT.WorkPlans.Where(selection.ForGroup()).Where(selection.ActiveInWeek());
                // This is an inner join, so entries whose WorkPlanRef matches none of the filtered
                // plans are dropped. A plan with no entries adds nothing. Date ties are broken by
                // Id, e.g. two entries with the same Date and Ids 7 and 9 list 9 first. If no plan
                // matches, Rows becomes an empty collection, not null.
                var changes = (from log in db.UniT.WorkPlanChangeLogs
                               join wp in plans on log.WorkPlanRef equals wp.Id
                               orderby log.Date descending, log.Id descending
                               select new { log, wp.OrderRef, wp.EmployeeRef, wp.Description }).ToList();
                // Each call builds new row objects and a new collection, so the Rows setter always
                // sees a new instance and notifies. The row setters fire during the initializer,
                // before anyone can subscribe to those rows.
                Rows = new ObservableCollection<ChangeLogRow>(changes.Select(c => new ChangeLogRow
                {
                    Id = c.log.Id,
                    Date = c.log.Date,
                    WorkPlanId = c.log.WorkPlanRef,
                    OrderRef = c.OrderRef,
                    EmployeeRef = c.EmployeeRef,
                    WorkPlanDescription = c.Description,
                    UserId = c.log.UserId,
                    TableName = c.log.TableName,
                    ColumnName = c.log.ColumnName,
                    RowId = c.log.RowId,
                    OldValue = c.log.OldValue,
                    NewValue = c.log.NewValue
                }));
            }
        }
        #endregion

        #region <INotifyPropertyChanged>
        /// <summary>
        /// The field: target puts NonSerialized on the event's backing delegate, so subscribers
        /// stay out of binary serialization of the tab.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This attribute lets JetBrains tooling check that the name passed in matches a property
        /// of this class.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy means a handler removed after the null check cannot cause a null
            // invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// One audit entry: which user changed which column of which row in which table, from
        /// OldValue to NewValue.
        /// </summary>
        public class ChangeLogRow : INotifyPropertyChanged
        {
            /// <summary>
            /// Integer properties compare with == and notify only on a real change.
            /// </summary>
            private int id;
            public int Id
            {
                get { return this.id; }
                set
                {
                    if (this.id == value)
                    {
                        return;
                    }
                    this.id = value;
                    this.OnPropertyChanged(nameof(this.Id));
                }
            }

            private DateTime date;

            public DateTime Date
            {
                get { return this.date; }
                set
                {
                    // DateTime equality compares ticks only, so a change to just Kind is ignored
                    // and the old Kind stays.
                    if (Equals(this.date, value))
                    {
                        return;
                    }
                    this.date = value;
                    this.OnPropertyChanged(nameof(this.Date));
                }
            }

            /// <summary>
            /// Copied from the entry's WorkPlanRef. Because of the join, it equals the Id of the
            /// plan that supplied OrderRef, EmployeeRef and WorkPlanDescription.
            /// </summary>
            private int workPlanId;
            public int WorkPlanId
            {
                get { return this.workPlanId; }
                set
                {
                    if (this.workPlanId == value)
                    {
                        return;
                    }
                    this.workPlanId = value;
                    this.OnPropertyChanged(nameof(this.WorkPlanId));
                }
            }

            /// <summary>
            /// Read from the plan as it is now, not from the entry. An entry that logged an order
            /// change still shows the plan's current order.
            /// </summary>
            private int orderRef;
            public int OrderRef
            {
                get { return this.orderRef; }
                set
                {
                    if (this.orderRef == value)
                    {
                        return;
                    }
                    this.orderRef = value;
                    this.OnPropertyChanged(nameof(this.OrderRef));
                }
            }

            /// <summary>
            /// Like OrderRef, this comes from the plan's current EmployeeRef, not from the entry.
            /// </summary>
            private int employeeRef;
            public int EmployeeRef
            {
                get { return this.employeeRef; }
                set
                {
                    if (this.employeeRef == value)
                    {
                        return;
                    }
                    this.employeeRef = value;
                    this.OnPropertyChanged(nameof(this.EmployeeRef));
                }
            }

            private string workPlanDescription;
            public string WorkPlanDescription
            {
                get { return this.workPlanDescription; }
                set
                {
                    // Ordinal comparison: "Plan" and "plan" differ and notify. Null and "" also
                    // differ, so replacing one with the other raises a change.
                    if (string.Equals(this.workPlanDescription, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this.workPlanDescription = value;
                    this.OnPropertyChanged(nameof(this.WorkPlanDescription));
                }
            }

            /// <summary>
            /// Copied from the entry, so it identifies the user stored with the change.
            /// </summary>
            private int userId;
            public int UserId
            {
                get { return this.userId; }
                set
                {
                    if (this.userId == value)
                    {
                        return;
                    }
                    this.userId = value;
                    this.OnPropertyChanged(nameof(this.UserId));
                }
            }

            /// <summary>
            /// Same ordinal rule as WorkPlanDescription: a change in letter case notifies.
            /// </summary>
            private string tableName;
            public string TableName
            {
                get { return this.tableName; }
                set
                {
                    if (string.Equals(this.tableName, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this.tableName = value;
                    this.OnPropertyChanged(nameof(this.TableName));
                }
            }

            /// <summary>
            /// Holds the entry's ColumnName as stored. Together with TableName and RowId, it is
            /// copied unchanged from the log.
            /// </summary>
            private string columnName;
            public string ColumnName
            {
                get { return this.columnName; }
                set
                {
                    if (string.Equals(this.columnName, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this.columnName = value;
                    this.OnPropertyChanged(nameof(this.ColumnName));
                }
            }

            /// <summary>
            /// Copied from the entry's RowId without any lookup or check against TableName.
            /// </summary>
            private int rowId;
            public int RowId
            {
                get { return this.rowId; }
                set
                {
                    if (this.rowId == value)
                    {
                        return;
                    }
                    this.rowId = value;
                    this.OnPropertyChanged(nameof(this.RowId));
                }
            }

            /// <summary>
            /// Holds the previous value as text, whatever the type of the logged column. Null and
            /// empty stay distinct and notify when swapped.
            /// </summary>
            private string oldValue;
            public string OldValue
            {
                get { return this.oldValue; }
                set
                {
                    if (string.Equals(this.oldValue, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this.oldValue = value;
                    this.OnPropertyChanged(nameof(this.OldValue));
                }
            }

            /// <summary>
            /// Same text and ordinal rules as OldValue.
            /// </summary>
            private string newValue;
            public string NewValue
            {
                get { return this.newValue; }
                set
                {
                    if (string.Equals(this.newValue, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this.newValue = value;
                    this.OnPropertyChanged(nameof(this.NewValue));
                }
            }


            #region <INotifyPropertyChanged>
            /// <summary>
            /// Keeps subscribers out of binary serialization of a row.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// This repeats the outer class's local-copy pattern, and it is virtual so a subclass
            /// can add to it.
            /// </summary>
            [NotifyPropertyChangedInvocator]
            public virtual void OnPropertyChanged(string propertyName)
            {
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        }
    }
}
