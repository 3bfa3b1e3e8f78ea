/*
 * Shows a modal window that restores its saved window placement and grid layout from a settings
 * repository when loaded, and writes both back when closed, all under one settings category. The
 * preview and generate buttons hand off to the view model, which also loads and saves its date
 * selection alongside the layout. If the view model is busy when the user tries to close, the
 * close is refused and the view model is asked to cancel. Otherwise the dialog result is true only
 * if rows were generated, and ShowView returns that to the caller.
 */
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.Logging.Logging;
using System.ComponentModel;
using System.Windows;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for FinalizeView.xaml
    /// </summary>
    public partial class FinalizeView : Window, IFinalizeView
    {
        private static readonly ILog Logger = LogProvider.For<FinalizeView>();
        private const string GSCategory = "WorkPlanFinalizeView";
        private FinalizeViewModel viewModel;
        private IGSettingsRepository gsettings;
        private IErrorLogger errorLogger;
        private IUserActionLogger userActionLogger;

        public FinalizeView(FinalizeViewModel viewModel, IGSettingsRepository gsettings, IErrorLogger errorLogger, IUserActionLogger userActionLogger)
        {
            this.viewModel = viewModel;
            this.gsettings = gsettings;
            this.errorLogger = errorLogger;
            this.userActionLogger = userActionLogger;
            // The DataContext is set before InitializeComponent, so bindings resolve against the
            // view model as soon as the XAML elements are created.
            DataContext = this.viewModel;

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var windowSettings = this.gsettings.Get(GSCategory, "WindowPreferences");
            WindowPreferences preferences = SerializeUtils.FromXmlString<WindowPreferences>(windowSettings);
            // A null result leaves the window at the placement defined in XAML.
            if (preferences != null)
            {
                preferences.Apply(this);
            }
            LoadGridSettings();
            viewModel.LoadDateSelection();
        }

        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Preview();
        }

        private void btnGenerateHours_Click(object sender, RoutedEventArgs e)
        {
            viewModel.FinalizeRows();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window open, so Window_Closed does not run and
            // nothing is saved yet. The user has to close again once the work has stopped.
            if (viewModel.IsBusy)
            {
                viewModel.Cancel();
                e.Cancel = true;
                return;
            }
            // For example, 3 generated rows give true and 0 give false. ShowView passes this value
            // back to the caller.
            DialogResult = viewModel.RowsGenerated > 0;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // The current placement is captured on Closed and stored under the same key that
            // Window_Loaded reads.
            WindowPreferences newPreferences = new WindowPreferences(this);
            gsettings.Set(GSCategory, "WindowPreferences", SerializeUtils.ToXmlString(newPreferences));
            SaveGridSettings();
            viewModel.SaveDateSelection();
        }

        private void SaveGridSettings()
        {
            var gridSettings = Grid.GetUserSettings();
            string settingsXml = SerializeUtils.ToXmlString(gridSettings);
            gsettings.Set(GSCategory, "GridSettings", settingsXml);
        }

        private void LoadGridSettings()
        {
            var settingsXml = gsettings.Get(GSCategory, "GridSettings");

            // The grid is restored only if the settings are stored and deserialize to an object.
            // UserSettings.All then applies every saved kind of setting.
            if (settingsXml != null)
            {
                var settingObject = SerializeUtils.FromXmlString<Xceed.Wpf.DataGrid.Settings.SettingsRepository>(settingsXml);
                if (settingObject != null)
                {
                    Grid.LoadUserSettings(settingObject, Xceed.Wpf.DataGrid.Settings.UserSettings.All);
                }
            }
        }

        public bool ShowView()
        {
            Logger.Debug("Loading FinalizeView.");
            // ShowDialog returns a nullable bool, and a null result becomes false.
            return this.ShowDialog().GetValueOrDefault();
        }
    }
}
