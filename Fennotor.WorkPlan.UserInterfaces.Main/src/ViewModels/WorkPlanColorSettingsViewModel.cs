/*
 * Loads every employee colour line, ordered by employee, into an observable collection that the
 * view edits, and writes the edits back in Save. Dapper maps the selected columns onto
 * EmployeeColorSetting by name, and the load connection is closed as soon as the query ends. The
 * ids present at load are kept, so Save can sort lines into removed ones (a loaded id no longer in
 * the collection), added ones (id 0) and the rest, which are all updated whether or not they
 * changed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The employees' colours in the schedule (t.[WorkPlan].[EmployeeColors]); Save stores added,
    /// changed and removed lines.
    /// </summary>
    public class WorkPlanColorSettingsViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly List<int> loadedIds;
        private ICommand confirmCommand;

        public WorkPlanColorSettingsViewModel(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            using (var connection = connectionFactory.OpenConnection())
            {
                EmployeeColorSettings = new ObservableCollection<EmployeeColorSetting>(
                    connection.Query<EmployeeColorSetting>("SELECT Id, EmployeeRef, ColorCode FROM t.[WorkPlan].[EmployeeColors] ORDER BY EmployeeRef;"));
            }
            // Ids as they were loaded; Save deletes any of them that the collection no longer
            // holds.
            loadedIds = EmployeeColorSettings.Select(s => s.Id).ToList();
        }

        public ObservableCollection<EmployeeColorSetting> EmployeeColorSettings { get; }

        public ICommand ConfirmCommand
        {
            get { return confirmCommand; }
            set { Set(ref confirmCommand, value); }
        }

        /// <summary>
        /// A line without an employee is not stored.
        /// </summary>
        public void Save()
        {
            // Deletes run before inserts and updates. A line removed and then added again in the
            // grid comes back with id 0, so its old row is deleted and a new one is inserted.
            foreach (var id in loadedIds.Except(EmployeeColorSettings.Select(s => s.Id)))
                connectionFactory.ExecuteNonQuery("DELETE FROM t.[WorkPlan].[EmployeeColors] WHERE Id = @0;", id);
            // Lines whose EmployeeRef is 0 or below are skipped for both insert and update.
            foreach (var setting in EmployeeColorSettings.Where(s => s.EmployeeRef > 0))
            {
                // Id 0 marks a line created in the grid, because loaded lines carry their database
                // id.
                if (setting.Id == 0)
                    connectionFactory.ExecuteNonQuery("INSERT INTO t.[WorkPlan].[EmployeeColors] (EmployeeRef, ColorCode) VALUES (@0, @1);", setting.EmployeeRef, setting.ColorCode);
                else
                    connectionFactory.ExecuteNonQuery("UPDATE t.[WorkPlan].[EmployeeColors] SET EmployeeRef = @1, ColorCode = @2 WHERE Id = @0;", setting.Id, setting.EmployeeRef, setting.ColorCode);
            }
        }

        public class EmployeeColorSetting
        {
            public int Id { get; set; }
            public int EmployeeRef { get; set; }
            public string ColorCode { get; set; }
        }
    }
}
