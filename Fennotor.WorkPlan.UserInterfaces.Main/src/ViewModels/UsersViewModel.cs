/*
 * Lists and edits work plan users through a list view and a detail view. GetRows loads number and
 * name, remembering the selected user's number so RestoreCurrentRow can reselect it. New and Edit
 * unlock the detail fields. Save upserts by number, locks the fields, then reloads and reselects.
 * Delete removes by number and reloads with nothing selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dapper;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The work plan's own users (t.[WorkPlan].[users]): a list, and a detail panel where a user is
    /// added or edited.
    /// </summary>
    public class UsersViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private IList<UserRow> rows = new List<UserRow>();
        private UserRow currentRow;
        /// <summary>
        /// Null when nothing was selected at the last reload; RestoreCurrentRow then matches no row
        /// and clears the selection.
        /// </summary>
        private int? lastUserNumber;
        private bool boolGridVisible;
        private bool textsEnabled;

        public UsersViewModel(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            NewCommand = new DelegateCommand(o => New());
            // Edit needs a selection, Save needs editing switched on, and Delete is blocked while
            // fields are editable.
            EditCommand = new DelegateCommand(o => TextsEnabled = true, o => CurrentRow != null);
            SaveCommand = new DelegateCommand(o => Save(), o => TextsEnabled);
            DeleteCommand = new DelegateCommand(o => Delete(), o => CurrentRow != null && !TextsEnabled);
        }

        public IList<UserRow> Rows
        {
            get { return rows; }
            private set { Set(ref rows, value); }
        }

        public UserRow CurrentRow
        {
            get { return currentRow; }
            set { Set(ref currentRow, value); }
        }

        /// <summary>
        /// True shows the list, false the detail panel.
        /// </summary>
        public bool BoolGridVisible
        {
            get { return boolGridVisible; }
            set { Set(ref boolGridVisible, value); }
        }

        /// <summary>
        /// Whether the detail fields can be edited.
        /// </summary>
        public bool TextsEnabled
        {
            get { return textsEnabled; }
            set { Set(ref textsEnabled, value); }
        }

        public ICommand NewCommand { get; }
        public ICommand EditCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand DeleteCommand { get; }

        /// <summary>
        /// Reloads the list; the current user is remembered for RestoreCurrentRow.
        /// </summary>
        public void GetRows()
        {
            lastUserNumber = CurrentRow?.UserNumber;
            using (var connection = connectionFactory.OpenConnection())
            {
                Rows = connection.Query<UserRow>("SELECT UserNumber, Name FROM t.[WorkPlan].[users] ORDER BY UserNumber;").ToList();
            }
        }

        public void RestoreCurrentRow()
        {
            // Matching is by number only, so a reloaded list without that number leaves CurrentRow
            // null.
            CurrentRow = Rows.FirstOrDefault(r => r.UserNumber == lastUserNumber);
        }

        public void New()
        {
            // A fresh row has UserNumber 0, so Save ignores it until a number of at least 1 is
            // entered.
            CurrentRow = new UserRow();
            TextsEnabled = true;
            BoolGridVisible = false;
        }

        /// <summary>
        /// Stores the current user under its number, new or existing; a number below 1 is not
        /// stored.
        /// </summary>
        public void Save()
        {
            // Returning here keeps TextsEnabled true, so the detail fields stay editable.
            if (CurrentRow.UserNumber < 1)
                return;
            // When the UPDATE touches no row, the INSERT adds the user, so one batch serves both
            // new and existing numbers.
            connectionFactory.ExecuteNonQuery(@"UPDATE t.[WorkPlan].[users] SET Name = @1 WHERE UserNumber = @0;
IF @@ROWCOUNT = 0 INSERT INTO t.[WorkPlan].[users] (UserNumber, Name) VALUES (@0, @1);", CurrentRow.UserNumber, CurrentRow.Name);
            TextsEnabled = false;
            // GetRows records CurrentRow's number before replacing Rows, which lets
            // RestoreCurrentRow reselect the saved user.
            GetRows();
            RestoreCurrentRow();
        }

        public void Delete()
        {
            connectionFactory.ExecuteNonQuery("DELETE FROM t.[WorkPlan].[users] WHERE UserNumber = @0;", CurrentRow.UserNumber);
            // Cleared before GetRows, so no number is remembered for a later RestoreCurrentRow.
            CurrentRow = null;
            GetRows();
        }

        public class UserRow
        {
            public int UserNumber { get; set; }
            public string Name { get; set; }
        }
    }
}
