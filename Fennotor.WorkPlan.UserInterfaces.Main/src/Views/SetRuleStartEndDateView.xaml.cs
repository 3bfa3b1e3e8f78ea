/*
 * A modal dialog for choosing new start and end dates for the rules of one work plan. The caller
 * sets NewStartDate and NewEndDate, then calls ShowView, which copies them and the work plan id
 * into the view model. The view model is refreshed on Loaded. Confirm copies the view model's
 * dates back into the properties and sets DialogResult to true. The caller reads the properties
 * after ShowView returns true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for SetRuleStartEndDateView.xaml
    /// </summary>
    public partial class SetRuleStartEndDateView : Window, ISetRuleStartEndDateView
    {
        public DateTime NewStartDate { get; set; }
        public DateTime NewEndDate { get; set; }
        private readonly SetRuleStartEndDateViewModel viewModel;

        public SetRuleStartEndDateView(SetRuleStartEndDateViewModel viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
            this.DataContext = this.viewModel;
        }

        public bool ShowView(int workPlanId)
        {
            // The date properties must be set before this call, because they are copied into the
            // view model only here.
            this.viewModel.WorkPlanId = workPlanId;
            this.viewModel.NewStartDate = this.NewStartDate;
            this.viewModel.NewEndDate = this.NewEndDate;
            return this.ShowDialog() ?? false;
        }
        
        private void SetRuleStartEndDateView_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.viewModel.Refresh();
        }

        private void ConfirmCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Confirm is always enabled, and no date check is made in this view.
            e.CanExecute = true;
        }

        private void ConfirmCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            NewStartDate = viewModel.NewStartDate;
            NewEndDate = viewModel.NewEndDate;
            // Setting DialogResult closes the modal window and makes ShowView return true; without
            // a confirm, the properties keep the caller's values.
            this.DialogResult = true;
        }
    }
}
