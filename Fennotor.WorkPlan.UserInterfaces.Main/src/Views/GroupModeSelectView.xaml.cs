/*
 * Modal dialog for choosing the main window's grouping. It mirrors GroupMode into two radio
 * buttons and reads them back on OK.
 */
using System.Windows;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Choice of the main window's grouping, by order or by employee; OK with nothing chosen gives
    /// GroupMode.None.
    /// </summary>
    public partial class GroupModeSelectView : Window, IGroupModeSelectView
    {
        public GroupModeSelectView()
        {
            InitializeComponent();
        }

        public GroupMode GroupMode { get; set; }

        public bool IsRememberChecked
        {
            // An unchecked or indeterminate box both count as false.
            get { return RememberCheckBox.IsChecked == true; }
            set { RememberCheckBox.IsChecked = value; }
        }

        public bool ShowView()
        {
            // GroupMode.None leaves both buttons unchecked.
            OrderRadioButton.IsChecked = GroupMode == GroupMode.Order;
            EmployeeRadioButton.IsChecked = GroupMode == GroupMode.Employee;
            return ShowDialog() ?? false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            GroupMode = OrderRadioButton.IsChecked == true ? GroupMode.Order
                : EmployeeRadioButton.IsChecked == true ? GroupMode.Employee : GroupMode.None;
            // Setting DialogResult closes the window, and ShowView then returns true.
            DialogResult = true;
        }
    }
}
