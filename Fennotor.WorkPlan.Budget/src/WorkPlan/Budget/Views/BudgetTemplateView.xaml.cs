/*
 * Dialog for one template. ShowView loads the template into the view model before the window opens
 * and returns true when OK has saved it.
 */
using System.Windows;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// Edits a budget template and its amount lines; OK saves a valid template.
    /// </summary>
    public partial class BudgetTemplateView : IBudgetTemplateView
    {
        private readonly BudgetTemplateViewModel viewModel;

        public BudgetTemplateView(BudgetTemplateViewModel viewModel)
        {
            this.viewModel = viewModel;

            InitializeComponent();

            DataContext = this.viewModel;
        }

        public bool ShowView(int budgetTemplateId)
        {
            viewModel.Load(budgetTemplateId);
            return ShowDialog().GetValueOrDefault();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // When saving fails, the window stays open and the view model's ErrorText shows why.
            if (viewModel.Save())
                DialogResult = true;
        }
    }
}
