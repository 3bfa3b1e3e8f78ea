/*
 * Dialog around EditAbsenceViewModel for moving an employee's absence rows. The constructor wires
 * the view model's move-period prompt to a fresh sub-window for each request, copying the args in
 * and the edited values back. ShowView sets the employee and period before the dialog opens, so
 * the Loaded handler's Refresh fetches for them.
 */
using System;
using System.Windows;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Prompts;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// True when absence rows were moved.
    /// </summary>
    public partial class EditAbsenceView : Window, IEditAbsenceView
    {
        private readonly EditAbsenceViewModel viewModel;

        public EditAbsenceView(EditAbsenceViewModel viewModel, IViewFactory<IEditAbsenceMovePeriodView> movePeriodViewFactory)
        {
            this.viewModel = viewModel;
            viewModel.MovePeriodPrompt = new DelegatePrompt<EditAbsenceMovePeriodPromptArgs>(args =>
            {
                var view = movePeriodViewFactory.CreateView();
                view.FromDate = args.FromDate;
                view.ToDate = args.ToDate;
                view.HourActivityRef = args.HourActivityRef;
                // Cancel is set when the sub-window returns false, and the values are copied back
                // either way.
                args.Cancel = !view.ShowView();
                args.FromDate = view.FromDate;
                args.ToDate = view.ToDate;
                args.HourActivityRef = view.HourActivityRef;
            });
            InitializeComponent();
            DataContext = viewModel;
        }

        public bool ShowView(int employeeRef, DateTime fromDate, DateTime toDate)
        {
            viewModel.EmployeeRef = employeeRef;
            viewModel.FromDate = fromDate;
            viewModel.ToDate = toDate;
            ShowDialog();
            // The dialog's own result is not used; only RowsMoved decides the answer.
            return viewModel.RowsMoved > 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel.Refresh();
        }
    }
}
