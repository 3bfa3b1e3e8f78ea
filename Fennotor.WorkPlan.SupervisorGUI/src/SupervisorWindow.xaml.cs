/*
 * A WPF window that reads every user once and shows them as supervisors. For the chosen supervisor
 * it lists every other user, ticked when a link row exists. The click handler inserts or deletes
 * one link row for the selected supervisor and the clicked user.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dapper;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.SupervisorGUI
{
    /// <summary>
    /// Supervisor access: the users each supervisor may see, kept in t.[WorkPlan].[SupervisorUserLinks].
    /// A tick or untick is saved at once.
    /// </summary>
    public partial class SupervisorWindow : Window
    {
        /// <summary>
        /// Used as the row of both lists; IsChecked matters only in the subordinate list.
        /// </summary>
        public class UserItem
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public bool IsChecked { get; set; }
        }

        private readonly IConnectionFactory connectionFactory;
        private readonly List<UserItem> users;

        public SupervisorWindow(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            InitializeComponent();

            using (var connection = connectionFactory.OpenConnection())
                users = connection.Query<UserItem>("SELECT ID AS Id, Name FROM uniadmin..adm_User ORDER BY Name;").ToList();
            Supervisors.ItemsSource = users;
        }

        private void Supervisors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var supervisor = (UserItem)Supervisors.SelectedItem;
            List<int> subordinates;
            using (var connection = connectionFactory.OpenConnection())
                subordinates = connection.GetList<int>("SELECT SubordinateUserRef FROM t.[WorkPlan].[SupervisorUserLinks] WHERE SupervisorUserRef = @0;", supervisor.Id);

            // Fresh UserItem copies are built each time, so ticks never carry over to another
            // supervisor or to the shared list. The supervisor is left out, so no one can be
            // linked to themselves.
            Subordinates.ItemsSource = users.Where(u => u.Id != supervisor.Id)
                .Select(u => new UserItem { Id = u.Id, Name = u.Name, IsChecked = subordinates.Contains(u.Id) })
                .ToList();
        }

        private void Subordinate_Click(object sender, RoutedEventArgs e)
        {
            var user = (UserItem)((FrameworkElement)sender).DataContext;
            // IsChecked is read as the new state: true inserts the link and false deletes it.
            connectionFactory.ExecuteNonQuery(user.IsChecked
                ? "INSERT INTO t.[WorkPlan].[SupervisorUserLinks] (SupervisorUserRef, SubordinateUserRef) VALUES (@0, @1);"
                : "DELETE FROM t.[WorkPlan].[SupervisorUserLinks] WHERE SupervisorUserRef = @0 AND SubordinateUserRef = @1;",
                ((UserItem)Supervisors.SelectedItem).Id, user.Id);
        }
    }
}
