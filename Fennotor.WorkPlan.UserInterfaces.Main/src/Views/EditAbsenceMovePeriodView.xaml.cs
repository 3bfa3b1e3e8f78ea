/*
 * Code-behind for a modal WPF window that edits an absence move's period and hour activity. Its
 * properties pass straight through to the view model, which is also the binding source.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for EditAbsenceMovePeriodView.xaml
    /// </summary>
    public partial class EditAbsenceMovePeriodView : IEditAbsenceMovePeriodView
    {
        // private fields
        private readonly EditAbsenceMovePeriodViewModel viewModel;

        // ctor
        public EditAbsenceMovePeriodView(EditAbsenceMovePeriodViewModel viewModel)
        {
            this.viewModel = viewModel;

            InitializeComponent();

            // Set after InitializeComponent, so bindings declared in the markup resolve against
            // the view model.
            DataContext = this.viewModel;
        }

        // Public Properties
        public DateTime FromDate
        {
            get { return viewModel.FromDate; }
            set { viewModel.FromDate = value; }
        }

        public int HourActivityRef
        {
            get { return viewModel.HourActivityRef; }
            set { viewModel.HourActivityRef = value; }
        }

        public DateTime ToDate
        {
            get { return viewModel.ToDate; }
            set { viewModel.ToDate = value; }
        }

        // public Methods
        public bool ShowView()
        {
            // ShowDialog returns a nullable bool; comparing with true turns both false and null
            // into false, so only a confirmed dialog yields true.
            return ShowDialog() == true;
        }

        // Private methods
        private void ConfirmCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ConfirmCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
