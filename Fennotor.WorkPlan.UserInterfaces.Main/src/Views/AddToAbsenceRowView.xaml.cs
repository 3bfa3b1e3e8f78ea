/*
 * Modal dialog that binds to itself and asks for the order and hour activity of an absence to add
 * for an employee.
 */
using System.Windows;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// The order and hour activity of the absence to add; OK needs both.
    /// </summary>
    public partial class AddToAbsenceRowView : Window, IAddToAbsenceRowView
    {
        private readonly IStringProvider strings;

        public AddToAbsenceRowView(IStringProvider strings)
        {
            this.strings = strings;
            InitializeComponent();
            DataContext = this;
        }

        public int OrderRef { get; set; }
        public int HourActivityRef { get; set; }

        public bool ShowView(int employeeRef)
        {
            // The employee number is appended after " - " each time the dialog is shown.
            Title += " - " + employeeRef;
            // Closing the window without a result counts as false.
            return ShowDialog() ?? false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A reference of 0 or below shows the message and leaves the dialog open; setting
            // DialogResult closes it.
            if (OrderRef <= 0 || HourActivityRef <= 0)
            {
                MessageBox.Show(strings.Get("workplan.workplan.messages.invalid_value"));
                return;
            }
            DialogResult = true;
        }
    }
}
