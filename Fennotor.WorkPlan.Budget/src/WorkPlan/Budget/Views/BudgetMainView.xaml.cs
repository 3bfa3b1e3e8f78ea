/*
 * Hosts the budget list in a dialog window and keeps the window's placement and the grids'
 * settings between sessions. Loading restores the saved preferences and then fills the list;
 * closing stores them again under the same category.
 */
using System;
using System.Windows;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// The budget window: the budget list with its commands.
    /// </summary>
    public partial class BudgetMainView : IBudgetMainView
    {
        private const string ViewCategoryName = "WorkPlan_BudgetMainView";
        private readonly BudgetListViewModel viewModel;
        private readonly IGSettingsRepository gsettings;

        public BudgetMainView(BudgetListViewModel viewModel, IGSettingsRepository gsettings)
        {
            this.viewModel = viewModel;
            this.gsettings = gsettings;

            InitializeComponent();

            DataContext = this.viewModel;
        }

        public bool ShowView()
        {
            // A dialog closed without a result counts as false.
            return ShowDialog().GetValueOrDefault();
        }

        private void BudgetMainView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // When nothing has been saved yet, the XML read gives null and the window keeps its
            // default layout.
            gsettings.Get(ViewCategoryName, "WindowPreferences").FromXmlString<WindowPreferences>()?.Apply(this);
            BudgetList.LoadPreferences(gsettings);
            viewModel.Refresh();
        }

        private void BudgetMainView_OnClosed(object sender, EventArgs e)
        {
            gsettings.Set(ViewCategoryName, "WindowPreferences", new WindowPreferences(this).ToXmlString());
            BudgetList.SavePreferences(gsettings);
        }
    }
}
