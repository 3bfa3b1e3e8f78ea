/*
 * Shows a modal window that edits the invoice and payroll rows of one work plan. ShowView sets the
 * work plan reference before showing, so the view model's Load, run from Window_Loaded, has it. OK
 * commits pending grid edits, validates, and only then saves and closes with a true dialog result.
 */
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UI.Interfaces;
using System.Windows;
using System.Windows.Input;
using Fennotor.WorkPlan.Strings;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for InvoicePayrollWindow.xaml
    /// </summary>
    public partial class InvoicePayrollWindow : Window, IInvoicePayrollView
    {
        private InvoicePayrollViewModel viewModel;
        private readonly IStringProvider strings;
        public InvoicePayrollWindow(InvoicePayrollViewModel viewModel, IStringProvider strings)
        {
            this.viewModel = viewModel;
            this.strings = strings;
            InitializeComponent();

            DataContext = this.viewModel;
        }

        private bool CheckValidValues()
        {
            var isValid = viewModel.Validate();

            if (!isValid)
            {
                // The window stays open after this message so the user can correct the amounts.
                MessageBox.Show(strings.Get("workplan.invoice_payroll.messages.error_missing_invoice_amount"), strings.Get("workplan.common.captions.error"));
            }

            return isValid;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // EndEdit commits a cell edit that is still in progress, so Validate sees the
                // typed values. Any exception is ignored so the other grid and validation still
                // run.
                InvoiceRows.EndEdit();
            }
            catch {}

            try
            {
                PayrollRows.EndEdit();
            }
            catch { }

            if (!CheckValidValues())
            {
                // An invalid state returns without saving or closing.
                return;
            }

            // DialogResult true makes ShowView report the save.
            viewModel.Save();
            DialogResult = true;
            Close();
        }

        private void Window_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left mouse button anywhere on the window lets the user drag it.
            DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel.Load();
        }

        public bool ShowView(int workPlanRef)
        {
            // This must be set before ShowDialog, because Loaded, and with it Load, runs during
            // ShowDialog.
            viewModel.WorkPlanRef = workPlanRef;
            return this.ShowDialog().GetValueOrDefault();
        }
    }
}
