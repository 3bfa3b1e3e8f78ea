/*
 * Modal dialog bound to InvoiceTransactionsViewModel, which receives the order and employee before
 * it opens.
 */
using System.Windows;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// True when at least one row was created.
    /// </summary>
    public partial class InvoiceTransactionsView : Window, IInvoiceTransactionsView
    {
        private readonly InvoiceTransactionsViewModel viewModel;

        public InvoiceTransactionsView(InvoiceTransactionsViewModel viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
            DataContext = viewModel;
        }

        public bool ShowView(int orderRef, int employeeRef)
        {
            viewModel.OrderRef = orderRef;
            viewModel.InsertEmployeeRef = employeeRef;
            ShowDialog();
            // The dialog's own result is ignored; only RowsCreated decides the answer.
            return viewModel.RowsCreated > 0;
        }
    }
}
