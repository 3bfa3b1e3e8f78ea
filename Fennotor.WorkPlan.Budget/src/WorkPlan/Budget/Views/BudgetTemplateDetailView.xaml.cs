using System.Windows;
using Fennotor.WorkPlan.Budget.Models;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// Edits one amount line of a template in place; the caller hands in a copy when a cancel
    /// must leave the line as it was.
    /// </summary>
    public partial class BudgetTemplateDetailView : IBudgetTemplateDetailView
    {
        public BudgetTemplateDetailView()
        {
            InitializeComponent();
        }

        public bool ShowView(BudgetTemplateDetailModel model)
        {
            DataContext = model;
            return ShowDialog().GetValueOrDefault();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
