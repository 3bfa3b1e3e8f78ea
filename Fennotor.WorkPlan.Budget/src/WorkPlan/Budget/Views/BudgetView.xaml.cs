/*
 * Code-behind of the panel that shows a budget's periods and adjustments. It stores and restores
 * the two grids' user settings as XML under one settings category.
 */
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.UI.Extensions;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// The selected budget's periods and the selected period's adjustments, with the entry of a new
    /// adjustment.
    /// </summary>
    public partial class BudgetView
    {
        private const string ViewCategoryName = "WorkPlan_BudgetView";

        public BudgetView()
        {
            InitializeComponent();
        }

        public void SavePreferences(IGSettingsRepository gsettings)
        {
            gsettings.Set(ViewCategoryName, "DetailsGridSettings", DetailsGrid.GetUserSettings().ToXmlString());
            gsettings.Set(ViewCategoryName, "AdjustmentsGridSettings", AdjustmentsGrid.GetUserSettings().ToXmlString());
        }

        public void LoadPreferences(IGSettingsRepository gsettings)
        {
            LoadGridSettings(gsettings, "DetailsGridSettings", DetailsGrid);
            LoadGridSettings(gsettings, "AdjustmentsGridSettings", AdjustmentsGrid);
        }

        /// <summary>
        /// Settings that were never saved read as null and leave the grid's layout untouched; saved
        /// ones restore every kind of user setting.
        /// </summary>
        private static void LoadGridSettings(IGSettingsRepository gsettings, string name, DataGridControl grid)
        {
            var settings = gsettings.Get(ViewCategoryName, name).FromXmlString<SettingsRepository>();
            if (settings != null)
                grid.LoadUserSettings(settings, UserSettings.All);
        }
    }
}
