/*
 * Lets an administrator edit work-plan settings in a modal window and remembers the window's
 * layout between sessions. On load, window placement, the grid's user settings and the help panel
 * width are restored from the general settings store under one category. Closed writes the same
 * three values back, so every close saves the layout, including the immediate close for non-admin
 * users. The save command persists the view model and ends the dialog with a true result.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid.Settings;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    ///     Interaction logic for WorkPlanSettingsView.xaml
    /// </summary>
    public partial class WorkPlanSettingsView : Window, IWorkPlanSettingsView
    {
        /// <summary>
        /// The category under which all three layout values are stored and read.
        /// </summary>
        private const string GSCategory = "WorkPlanSettingsView";
        private readonly IGSettingsRepository gsettings;
        private readonly WorkPlanSettingsViewModel viewModel;
        private readonly IUniAccessInfo uniAccessInfo;

        public WorkPlanSettingsView(WorkPlanSettingsViewModel viewModel, IUniAccessInfo uniAccessInfo, IGSettingsRepository gsettings)
        {
            this.viewModel = viewModel;
            this.uniAccessInfo = uniAccessInfo;
            this.gsettings = gsettings;
            this.InitializeComponent();
            this.DataContext = this.viewModel;
        }

        public bool ShowView()
        {
            // Returns true after SaveAndClose has set DialogResult; a plain close gives null,
            // which is read as false.
            return ShowDialog() ?? false;
        }

        #region Event Handlers

        private void SaveAndCloseCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Save runs first because assigning DialogResult closes the modal window, which fires
            // Closed and saves the layout.
            viewModel.Save();
            DialogResult = true;
        }

        private void SavePreferences()
        {
            var preferences = new WindowPreferences(this);
            gsettings.Set(GSCategory, "WindowPreferences", preferences.ToXmlString());

            var settings = SettingsGrid.GetUserSettings();
            gsettings.Set(GSCategory, "SettingsGrid_Settings", settings.ToXmlString());
            // Invariant culture keeps the stored width readable by the invariant parse in
            // LoadPreferences, whatever the user's locale.
            gsettings.Set(GSCategory, "HelpPanelWidth", HelpPanelColumn.Width.Value.ToString(CultureInfo.InvariantCulture));
        }

        private void LoadPreferences()
        {
            var preferences = gsettings.Get(GSCategory, "WindowPreferences").FromXmlString<WindowPreferences>();
            // The null-conditional call skips placement when deserialisation yields nothing, so
            // the window keeps its XAML size and position.
            preferences?.Apply(this);

            var settingsString = gsettings.Get(GSCategory, "SettingsGrid_Settings");
            if (settingsString != null)
            {
                var settings = settingsString.FromXmlString<SettingsRepository>();
                if (settings != null)
                {
                    // UserSettings.All applies every stored aspect of the grid's layout.
                    SettingsGrid.LoadUserSettings(settings, UserSettings.All);
                }
            }

            // The empty default fails TryParse, so with no stored width the column keeps its XAML
            // width.
            var width = gsettings.GetDefault(GSCategory, "HelpPanelWidth", string.Empty);
            double widthValue;
            if (double.TryParse(width, NumberStyles.Any, CultureInfo.InvariantCulture, out widthValue))
            {
                HelpPanelColumn.Width = new GridLength(widthValue, GridUnitType.Pixel);
            }
        }

        private void WorkPlanSettingsView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The stored preferences are loaded before a non-admin session closes, so Closed saves
            // them back unchanged instead of the default layout.
            LoadPreferences();
            if (!uniAccessInfo.IsAdmin)
            {
                Close();
            }
        }

        private void WorkPlanSettingsView_OnClosed(object sender, EventArgs e)
        {
            // Runs on every close, whatever the DialogResult, so layout changes are kept even when
            // the edits are not saved.
            SavePreferences();
        }

        #endregion
    }
}
