/*
 * Shows work assignments and remarks in Xceed data grids, restores and saves the window and grid
 * layout as XML through a settings repository, and refreshes the view model off the UI thread.
 * Window_Loaded applies saved preferences and then starts a 250 ms timer, whose tick stops the
 * timer and hands viewModel.Refresh to a BackgroundWorker. Any error from that refresh is shown in
 * a message box once the worker completes. A select-all flag stays in step with the rows'
 * IsSelected values in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.WorkAssignment.UI.ViewModels;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;
using static Fennotor.WorkPlan.WorkAssignment.UI.ViewModels.WorkAssignmentViewModel;

namespace Fennotor.WorkPlan.WorkAssignment.UI.Views
{
    /// <summary>
    /// Interaction logic for WorkAssignmentMainView.xaml
    /// </summary>
    public partial class WorkAssignmentMainView : Window, IWorkAssignmentMainView, INotifyPropertyChanged
    {
        /// <summary>
        /// The same category and "Preferences" key are used by LoadPreferences and SavePreferences,
        /// so what is saved on close is what is read on the next load.
        /// </summary>
        private const string GSCategory = "WorkPlan_WorkAssignmentMainView";

        private WorkAssignmentViewModel viewModel;
        private readonly IGSettingsRepository gsettings;

        /// <summary>
        /// The timer only delays the start of a refresh: RequestRefresh starts it, and its first
        /// tick with an idle worker stops it.
        /// </summary>
        private DispatcherTimer refreshTimer = new DispatcherTimer();
        private BackgroundWorker refreshWorker = new BackgroundWorker();

        private Xceed.Wpf.DataGrid.DataGridCollectionViewSource WorkAssignmentsCollectionViewSource { get; }

        public WorkAssignmentMainView(WorkAssignmentViewModel viewModel, IGSettingsRepository gsettings)
        {
            this.viewModel = viewModel;
            this.gsettings = gsettings;
            InitializeComponent();
            DataContext = this.viewModel;
            // A missing resource or one of another type yields null here, and the event
            // subscription on the next line would then throw.
            WorkAssignmentsCollectionViewSource = this.Resources["WorkAssignmentsSource"] as Xceed.Wpf.DataGrid.DataGridCollectionViewSource;

            WorkAssignmentsCollectionViewSource.DistinctValuesRefreshNeeded += WorkAssignmentsCollectionViewSource_OnDistinctValuesRefreshNeeded;

            refreshWorker.DoWork += RefreshWorker_DoWork;
            refreshWorker.RunWorkerCompleted += RefreshWorker_RunWorkerCompleted;

            refreshTimer.Interval = TimeSpan.FromMilliseconds(250);
            refreshTimer.Tick += RefreshTimer_Tick;
        }

        /// <summary>
        /// Recomputes the select-all flag from the rows after the grid's values change. It writes
        /// the private property, so no row is modified. All returns true on an empty view, so an
        /// empty grid reads as all selected.
        /// </summary>
        private void WorkAssignmentsCollectionViewSource_OnDistinctValuesRefreshNeeded(object sender, EventArgs eventArgs)
        {
            var view = sender as Xceed.Wpf.DataGrid.DataGridCollectionViewSource;
            if (view?.View == null)
                return;

            var items = view.View.Cast<WorkAssignmentViewRow>();
            _isAllWorkAssignmentsSelected = items.All(x => x.IsSelected);
        }

        private void LoadPreferences()
        {
            // A null result leaves every setting at its default.
            var uiPrefs = gsettings.Get(GSCategory, "Preferences").FromXmlString<WorkAssignmentMainViewPreferences>();
            if (uiPrefs == null)
            {
                return;
            }
            uiPrefs.WindowPreferences?.Apply(this);
            viewModel.IsGroupByVisible = uiPrefs.IsGroupByVisible;
            viewModel.IsFilterRowVisible = uiPrefs.IsFilterRowVisible;

            // Each grid's layout is restored only when a saved copy exists.
            if (uiPrefs.WorkAssignmentsGridSettings != null)
                WorkAssignmentsGrid.LoadUserSettings(uiPrefs.WorkAssignmentsGridSettings, UserSettings.All);

            if (uiPrefs.RemarksGridSettings != null)
                RemarksGrid.LoadUserSettings(uiPrefs.RemarksGridSettings, UserSettings.All);
        }
        private void SavePreferences()
        {
            var prefs = new WorkAssignmentMainViewPreferences()
            {
                WindowPreferences = new WindowPreferences(this),
                IsGroupByVisible = viewModel.IsGroupByVisible,
                IsFilterRowVisible = viewModel.IsFilterRowVisible
            };
            prefs.WorkAssignmentsGridSettings = WorkAssignmentsGrid.GetUserSettings();
            prefs.RemarksGridSettings = RemarksGrid.GetUserSettings();

            gsettings.Set(GSCategory, "Preferences", prefs.ToXmlString());
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            // While a refresh is still running the timer keeps ticking every 250 ms, so any
            // requests made during that refresh merge into one follow-up refresh.
            if (refreshWorker.IsBusy)
            {
                return;
            }
            ((DispatcherTimer)sender).Stop();
            refreshWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the view model's Refresh must not touch UI elements
        /// directly.
        /// </summary>
        private void RefreshWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            viewModel.Refresh();
        }

        private void RefreshWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Back on the dispatcher thread; a failed refresh keeps the rows shown and reports why.
            if (e.Error != null)
                MessageBox.Show(this, e.Error.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPreferences();
            // Preferences are applied before the first refresh starts.
            RequestRefresh();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            SavePreferences();
        }
        /// <summary>
        /// Set timer - to allow refresh been completed
        /// </summary>
        private void RequestRefresh()
        {
            refreshTimer.Start();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext type sets the field to null and leaves the commands
            // unassigned.
            viewModel = e.NewValue as WorkAssignmentViewModel;
            if (viewModel != null)
            {
                viewModel.CloseCommand = new DelegateCommand(Close, null);
                viewModel.RefreshCommand = new DelegateCommand(Refresh, null);
            }
        }
        private void Refresh(object o)
        {
            RequestRefresh();
        }

        private void Close(object o)
        {
            Close();
        }

        /// <summary>
        /// Shows the view and returns reponse
        /// </summary>
        /// <returns></returns>
        public bool ShowView()
        {
            // Blocks until the window closes. A null dialog result counts as false.
            return ShowDialog().GetValueOrDefault(false);
        }

        private bool allWorkAssignmentsSelected;
        private bool _isAllWorkAssignmentsSelected
        {
            get
            {
                return allWorkAssignmentsSelected;
            }
            set
            {
                // The equality check avoids repeated notifications. Both property names are raised
                // so bindings to either one update.
                if (allWorkAssignmentsSelected == value)
                    return;
                allWorkAssignmentsSelected = value;
                OnPropertyChanged(nameof(IsAllWorkAssignmentsSelected));
                OnPropertyChanged(nameof(_isAllWorkAssignmentsSelected));
            }

        }

        public bool IsAllWorkAssignmentsSelected
        {
            get
            {
                return _isAllWorkAssignmentsSelected;
            }
            set
            {
                // Setting the value pushes it to every row in the collection view. Clearing the
                // flag therefore deselects all rows, and setting it selects all rows.
                if (this.IsAllWorkAssignmentsSelected == value)
                    return;
                _isAllWorkAssignmentsSelected = value;
                foreach (var workAssignmentViewRow in this.WorkAssignmentsCollectionViewSource.View)
                {
                    // The cast throws if the view holds anything other than WorkAssignmentViewRow
                    // items.
                    var row = (WorkAssignmentViewRow)workAssignmentViewRow;
                    row.IsSelected = value;
                }
                OnPropertyChanged(nameof(IsAllWorkAssignmentsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Holds what SavePreferences writes as XML and what LoadPreferences reads back. The two
        /// grid settings may be null.
        /// </summary>
        public class WorkAssignmentMainViewPreferences
        {
            public WindowPreferences WindowPreferences { get; set; }
            public SettingsRepository WorkAssignmentsGridSettings { get; set; }
            public SettingsRepository RemarksGridSettings { get; set; }
            public bool IsGroupByVisible { get; set; }
            public bool IsFilterRowVisible { get; set; }
        }
    }
}
