/*
 * Dialog for renewing budgets. Each time ShowView runs, the view model rebuilds its rows from the
 * stored budgets before the window opens, which clears the results of an earlier renewal.
 */
namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// Renews chosen budgets for their next period.
    /// </summary>
    public partial class RenewBudgetView : IRenewBudgetView
    {
        private readonly RenewBudgetViewModel viewModel;

        public RenewBudgetView(RenewBudgetViewModel viewModel)
        {
            this.viewModel = viewModel;

            InitializeComponent();

            DataContext = this.viewModel;
        }

        public bool ShowView()
        {
            viewModel.Refresh();
            return ShowDialog().GetValueOrDefault();
        }
    }
}
