/*
 * A detail tab that shows the day rows of the selected week and tracks edits to their addition
 * employees. Refresh fetches the rows and stores an "EmployeeRef|Amount" snapshot for each
 * addition row id. HasChanges and Save find new, edited and removed additions by comparing the
 * current Rows with that snapshot. Save deletes, creates or updates, saves once, then writes the
 * generated ids back into the new view rows and retakes the snapshot.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.UserActions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The day rows of the selected week, each with the employees who take over part of a
    /// deviation (additions). Save writes added, changed and removed employees.
    /// </summary>
    public class RowDetailsViewModel : ViewModelBase, IDetailTabViewModel
    {
        private readonly ISelection selection;
        private readonly IDetailViewRowSource detailViewRowSource;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IUserActionLogger userActionLogger;
        private readonly IStringProvider strings;

        /// <summary>
        /// Addition row id to employee and amount as fetched.
        /// </summary>
        private Dictionary<int, string> fetchedToEmployees = new Dictionary<int, string>();
        private ObservableCollection<DetailViewRow> rows = new ObservableCollection<DetailViewRow>();
        private DetailViewRow currentRow;

        public RowDetailsViewModel(ISelection selection, IDetailViewRowSource detailViewRowSource, IWorkPlanDbSource workPlanDbSource,
            IUserActionLogger userActionLogger, IStringProvider strings)
        {
            this.selection = selection;
            this.detailViewRowSource = detailViewRowSource;
            this.workPlanDbSource = workPlanDbSource;
            this.userActionLogger = userActionLogger;
            this.strings = strings;
        }

        public ObservableCollection<DetailViewRow> Rows
        {
            get { return rows; }
            private set { Set(ref rows, value); }
        }

        public DetailViewRow CurrentRow
        {
            get { return currentRow; }
            set { Set(ref currentRow, value); }
        }

        public int OrderPriority => 0;

        public string HeaderText => strings.Get("workplan.row_details.tab_header");

        public void Refresh()
        {
            var fetched = detailViewRowSource.GetDetailViewRows(selection.ActiveSelection.Date, selection.ForGroup()).ToList();
            // ToDictionary throws on duplicate keys, so every fetched addition must have a
            // distinct RowId.
            fetchedToEmployees = fetched.SelectMany(row => row.ToEmployees).ToDictionary(toEmployee => toEmployee.RowId, Snapshot);
            Rows = new ObservableCollection<DetailViewRow>(fetched);
        }

        public bool HasChanges()
        {
            return ChangedToEmployees().Any() || RemovedAdditionIds().Any();
        }

        public void Save()
        {
            // Both queries are lazy and read RowId, which is changed further down, so they are
            // fixed into lists before any work starts.
            var changed = ChangedToEmployees().ToList();
            var removed = RemovedAdditionIds().ToList();
            // Holds new view rows next to their entity rows, because an entity's Id can only be
            // read after the save.
            var created = new Dictionary<ToEmployeeViewRow, Data.EFModels.WorkPlan.WorkPlanRow>();
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                foreach (var additionId in removed)
                {
                    // WorkPlanRef is read before the delete so the log entry can still name the
                    // plan.
                    var workPlanRef = db.GetRow(additionId).WorkPlanRef;
                    db.DeleteAdditionRow(additionId);
                    userActionLogger.UserAction(new DeleteAdditionUserAction(workPlanRef));
                }

                foreach (var change in changed)
                {
                    var toEmployee = change.Value;
                    // RowId 0 marks an addition the user created. It is made under its day row
                    // (change.Key.RowId), while any other RowId loads the stored row.
                    var addition = toEmployee.RowId == 0 ? db.CreateAddition(change.Key.RowId, toEmployee.EmployeeRef) : db.GetRow(toEmployee.RowId);
                    addition.WorkPlan.EmployeeRef = toEmployee.EmployeeRef;
                    addition.Amount = toEmployee.Amount;
                    // New additions are logged only after the save, once their Id is known.
                    if (toEmployee.RowId == 0)
                        created[toEmployee] = addition;
                    else
                        userActionLogger.UserAction(new EditAdditionUserAction(toEmployee.RowId));
                }

                db.Save();
            }

            foreach (var addition in created)
            {
                // Giving the view row its stored Id lets later comparisons treat it as existing
                // rather than new.
                addition.Key.RowId = addition.Value.Id;
                addition.Key.IsNew = false;
                userActionLogger.UserAction(new CreateAdditionUserAction(addition.Value.Id));
            }

            // The baseline is rebuilt from the current Rows after the ids are written back, so
            // saved rows are no longer reported as changes and new rows are keyed by their real Id
            // instead of 0.
            fetchedToEmployees = Rows.SelectMany(row => row.ToEmployees).ToDictionary(toEmployee => toEmployee.RowId, Snapshot);
        }

        /// <summary>
        /// New and changed employees, each with its day row.
        /// </summary>
        private IEnumerable<KeyValuePair<DetailViewRow, ToEmployeeViewRow>> ChangedToEmployees()
        {
            // Query syntax cannot declare an out variable, so TryGetValue writes into this local.
            string fetched;
            return from row in Rows
                   from toEmployee in row.ToEmployees
                   where toEmployee.RowId == 0 || !fetchedToEmployees.TryGetValue(toEmployee.RowId, out fetched) || fetched != Snapshot(toEmployee)
                   select new KeyValuePair<DetailViewRow, ToEmployeeViewRow>(row, toEmployee);
        }

        private IEnumerable<int> RemovedAdditionIds()
        {
            // Row ids that are in the snapshot but in no current row have been removed by the
            // user.
            return fetchedToEmployees.Keys.Except(Rows.SelectMany(row => row.ToEmployees).Select(toEmployee => toEmployee.RowId));
        }

        private static string Snapshot(ToEmployeeViewRow toEmployee)
        {
            // Both sides of every comparison go through this method, so employee and amount are
            // always formatted the same way, e.g. 15 and 4.5 give "15|4.5".
            return toEmployee.EmployeeRef + "|" + toEmployee.Amount;
        }
    }
}
