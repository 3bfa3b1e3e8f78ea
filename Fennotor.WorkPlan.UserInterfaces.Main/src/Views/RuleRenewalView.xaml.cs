/*
 * A modal window that shows the renewable rows of a renewal run in a grid bound to
 * RuleRenewalViewModel. It stores window placement, the group-by and filter-row toggles and the
 * grid's user settings together as one XML string. That string is read on Loaded and written on
 * Closed. While a renewal is running, a close attempt is always refused. If the user confirms
 * cancellation, the renewal is cancelled and the window closes itself once the renewal task
 * finishes. The grid can also be exported to a semicolon-separated CSV file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Fennotor.Common.Exceptions;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid.Export;
using Xceed.Wpf.DataGrid.Settings;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for RuleRenewalView.xaml
    /// </summary>
    public partial class RuleRenewalView : Window, IRuleRenewalView
    {
        /// <summary>
        /// Settings category used with the key "Preferences" by both SavePreferences and
        /// LoadPreferences, so the two must stay in step or stored preferences stop being found.
        /// </summary>
        private const string ViewCategoryName = "WorkPlan_RuleRenewalView";

        private readonly RuleRenewalViewModel _viewModel;
        private readonly IGSettingsRepository _gsettings;
        private readonly IStringProvider _strings;

        public RuleRenewalView(RuleRenewalViewModel viewModel, IGSettingsRepository gsettings, IStringProvider strings)
        {
            _viewModel = viewModel;
            _gsettings = gsettings;
            _strings = strings;
            InitializeComponent();

            // Set after InitializeComponent, so the XAML bindings resolve against the view model.
            DataContext = _viewModel;
        }

        public bool ShowView()
        {
            // ShowDialog returns bool?, and a null result counts as false, so callers get true
            // only when DialogResult was set to true.
            return ShowDialog() ?? false;
        }

        private void CommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        // ReSharper disable once ClassNeverInstantiated.Local
        public class RuleRenewalViewPreferences
        {
            /// <summary>
            /// The properties of this class are written and read back as a single XML value, so
            /// changing their names or types changes which stored values are picked up.
            /// </summary>
            public WindowPreferences WindowPreferences { get; set; }

            public bool IsGroupByVisible { get; set; }

            public bool IsFilterRowVisible { get; set; }

            public SettingsRepository RenewableRowsGridSettings { get; set; }
        }

        private void SavePreferences()
        {
            // The snapshot is taken from the window, the view model and the grid as they stand
            // when the window closes.
            RuleRenewalViewPreferences preferences = new RuleRenewalViewPreferences
            {
                WindowPreferences = new WindowPreferences(this),
                IsGroupByVisible = _viewModel.IsGroupByVisible,
                IsFilterRowVisible = _viewModel.IsFilterRowVisible,
                RenewableRowsGridSettings = RenewableRowsGrid.GetUserSettings()
            };
            _gsettings.Set(ViewCategoryName, "Preferences", preferences.ToXmlString());
        }

        private void LoadPreferences()
        {
            RuleRenewalViewPreferences preferences = _gsettings.Get(ViewCategoryName, "Preferences").FromXmlString<RuleRenewalViewPreferences>();
            // A null result leaves the window and the view model at their defaults.
            if (preferences == null)
                return;
            preferences.WindowPreferences.Apply(this);
            _viewModel.IsGroupByVisible = preferences.IsGroupByVisible;
            _viewModel.IsFilterRowVisible = preferences.IsFilterRowVisible;
            // Grid settings are optional in the stored XML and are applied only when present.
            if (preferences.RenewableRowsGridSettings != null)
                RenewableRowsGrid.LoadUserSettings(preferences.RenewableRowsGridSettings);
        }

        private void RuleRenewalView_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadPreferences();
        }

        private void RuleRenewalView_OnClosed(object sender, EventArgs e)
        {
            // Closed follows only a Closing that was not cancelled, so preferences are saved only
            // when the window really closes, including the deferred close after a cancelled
            // renewal.
            SavePreferences();
        }

        private bool ConfirmCancellation()
        {
            return MessageBox.Show(_strings.Get("workplan.rule_renewal.messages.confirm_cancel_renew"), _strings.Get("workplan.rule_renewal.messages.captions.confirm_cancel_renew"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private void RuleRenewalView_OnClosing(object sender, CancelEventArgs e)
        {
            // If the user declines, the renewal keeps running and the window stays open.
            if (_viewModel.IsRenewing)
            {
                if (ConfirmCancellation())
                {
                    // The continuation runs on the UI thread through the captured synchronization
                    // context, so Close is called on the window's own thread after the renewal
                    // task ends.
                    _viewModel.RenewalTask?.ContinueWith(task => Close(), TaskScheduler.FromCurrentSynchronizationContext());
                    _viewModel.CancelRenewal();
                }
                e.Cancel = true;
            }
        }

        private void CancelCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // When nothing is renewing, the command does nothing and no prompt is shown.
            if (!_viewModel.IsRenewing)
                return;
            if (ConfirmCancellation())
                _viewModel.CancelRenewal();
        }

        private void ExportToCsvCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog
            {
                DefaultExt = ".csv",
                Filter = "Semicolon-separated CSV (.csv)|*.csv"
            };

            // A cancelled dialog, or any result other than true, aborts the export.
            if (saveFileDialog.ShowDialog(this) != true)
                return;

            // The grid content is exported with ';' as the field separator, matching the dialog's
            // filter text.
            var exporter = new CsvExporter(RenewableRowsGrid)
            {
                FormatSettings =
                {
                    Separator = ';'
                }
            };

            // A file that is locked or read-only is reported, and the window stays open.
            try
            {
                exporter.Export(saveFileDialog.FileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The exception message is shown under a localized error caption.
                MessageBox.Show(ex.Message, _strings.Get("workplan.common.captions.error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
