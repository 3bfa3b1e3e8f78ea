/*
 * Ties a budget list view to its view model, captured whenever the data context changes, so a
 * left-button double-click or the Return key on a row runs the edit command. Group-by and
 * filter-row visibility and the grid's user settings are stored as XML strings under one category
 * in a settings repository. The embedded budget view then saves or loads its own preferences.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.Controls;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UI.Views;
using Xceed.Wpf.DataGrid.Settings;

namespace Fennotor.WorkPlan.Budget.Views
{
    public partial class BudgetListView
    {
        /// <summary>
        /// Save and load must use the same category and keys, or stored settings are not found
        /// again.
        /// </summary>
        private const string ViewCategoryName = "WorkPlan_BudgetListView";

        #region Properties

        private BudgetListViewModel _viewModel;

        #endregion

        #region Constructor

        public BudgetListView()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handling

        private void BudgetRow_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks made while the left button is not held are ignored.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            _viewModel.EditBudgetCommand.Execute(null);
            e.Handled = true;
        }

        private void UserControl_DataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Any other data context leaves this null, so the handlers and preference methods need
            // a BudgetListViewModel set first.
            _viewModel = e.NewValue as BudgetListViewModel;
        }

        #endregion

        #region Methods

        public void SavePreferences(IGSettingsRepository gsettings)
        {
            var preferences = new BudgetListViewPreferences
            {
                IsGroupByVisible = _viewModel.IsGroupByVisible,
                IsFilterRowVisible = _viewModel.IsFilterRowVisible
            };
            gsettings.Set(ViewCategoryName, "Preferences", preferences.ToXmlString());

            gsettings.Set(ViewCategoryName, "BudgetsGridSettings", BudgetsGrid.GetUserSettings().ToXmlString());

            // The embedded view writes into the same repository.
            BudgetView.SavePreferences(gsettings);
        }

        public void LoadPreferences(IGSettingsRepository gsettings)
        {
            var preferences = gsettings.Get(ViewCategoryName, "Preferences").FromXmlString<BudgetListViewPreferences>();
            // With no stored preferences the method returns here, so grid settings and the
            // embedded view's preferences are not loaded either.
            if (preferences == null) return;
            _viewModel.IsGroupByVisible = preferences.IsGroupByVisible;
            _viewModel.IsFilterRowVisible = preferences.IsFilterRowVisible;

            var bugsettings = gsettings.Get(ViewCategoryName, "BudgetsGridSettings");

            if (bugsettings != null)
            {
                var bg = bugsettings.FromXmlString<SettingsRepository>();
                if (bg != null)
                    BudgetsGrid.LoadUserSettings(bg, UserSettings.All);
            }

            BudgetView.LoadPreferences(gsettings);
        }


        #endregion

        #region settings class

        public class BudgetListViewPreferences
        {
            public bool IsGroupByVisible { get; set; }
            public bool IsFilterRowVisible { get; set; }
        }

        #endregion

        private void BudgetRow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marked handled so the Return press goes no further.
            if (e.Key == Key.Return)
            {
                _viewModel.EditBudgetCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
