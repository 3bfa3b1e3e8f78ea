/*
 * WPF dialog that lists deviation rows for one employee, work plan and date range, where the user
 * can check or uncheck rows, delete them, or add or remove absence on them. ShowView puts the
 * parameters on the view model and opens the window modally; Window_Loaded restores saved window
 * placement and starts the first load. Loads run on one shared BackgroundWorker that calls the
 * view model's Refresh, and while it is busy every command's CanExecute reports false. Delete and
 * absence changes run on the UI thread under a wait cursor and then request a reload.
 */
using Fennotor.Common.Exceptions;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fennotor.Common.Utils;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for DeleteDeviationsAdditionsInPeriodView.xaml
    /// </summary>
    public partial class DeleteDeviationsAdditionsInPeriodView : Window, IDeleteDeviationsAdditionsInPeriodView
    {
        private static readonly ILog Logger = LogProvider.For<DeleteDeviationsAdditionsInPeriodView>();

        private readonly DeleteDeviationsAdditionsInPeriodViewModel viewModel;
        private readonly ISettingsRepository settings;
        private readonly IGSettingsRepository gsettings;
        private readonly IErrorLogger errorLogger;
        private readonly IViewFactory<IAddToAbsenceRowView> addToAbsenceRowViewFactory;
        private readonly IStringProvider strings;
        /// <summary>
        /// Single worker shared by every reload; its IsBusy flag gates FetchData and all command
        /// CanExecute handlers.
        /// </summary>
        private readonly BackgroundWorker DataWorker = new BackgroundWorker();

        public DeleteDeviationsAdditionsInPeriodView(
            DeleteDeviationsAdditionsInPeriodViewModel viewModel,
            ISettingsRepository settings,
            IGSettingsRepository gsettings,
            IErrorLogger errorLogger,
            IViewFactory<IAddToAbsenceRowView> addToAbsenceRowViewFactory,
            IStringProvider strings)
        {
            this.viewModel = viewModel;
            this.settings = settings;
            this.gsettings = gsettings;
            this.errorLogger = errorLogger;
            this.addToAbsenceRowViewFactory = addToAbsenceRowViewFactory;
            this.strings = strings;
            // Components are created before DataContext is set, so the XAML bindings resolve
            // against the view model.
            this.InitializeComponent();
            this.DataContext = this.viewModel;
            // Handlers are attached once here, so each later RunWorkerAsync call reuses them.
            DataWorker.DoWork += DataWorker_DoWork;
            DataWorker.RunWorkerCompleted += DataWorker_RunWorkerCompleted;
        }

        private void FetchData()
        {
            // RunWorkerAsync throws InvalidOperationException while a run is in progress, so a
            // reload requested during a load is dropped, not queued.
            if (DataWorker.IsBusy)
                return;
            
            DataWorker.RunWorkerAsync();
        }

        private void DataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // An inverted range, e.g. from the 10th to the 5th, shows a message and skips Refresh,
            // leaving the current rows as they are.
            if (viewModel.FromDate > viewModel.ToDate)
            {
                MessageBox.Show(strings.Get("workplan.edit_deviation.messages.error_start_date_after_end_date"));
                return;
            }
            // Runs on a worker thread; an exception thrown here is captured by BackgroundWorker
            // and arrives as e.Error in the completed handler.
            viewModel.Refresh();
        }

        private void DataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only failures are handled here; on success the handler does nothing further.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, strings.Get("workplan.common.captions.error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void DeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Logger.Debug("DeleteCommand_Executed()");
            // An empty selection stops before the confirmation prompt.
            if (viewModel.SelectedRows.ToList().Count == 0)
            {
                MessageBox.Show(strings.Get("workplan.edit_deviation.messages.no_rows_checked"), strings.Get("workplan.edit_deviation.messages.captions.information"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Any answer other than Yes, including closing the box, cancels the delete.
            if (MessageBox.Show(strings.Get("workplan.edit_deviation.messages.confirm_delete_deviations"), strings.Get("workplan.edit_deviation.messages.captions.confirm_delete_deviations"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            // The finally block resets the cursor even if the delete throws; the exception then
            // propagates and the reload below is skipped.
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                viewModel.DeleteSelectedDeviations();   
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            // Reloads so the list reflects the deleted rows; skipped if a load is already running.
            FetchData();
            
        }

        private void DeleteCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Commands are disabled while a load runs, so rows are not edited during a refresh.
            e.CanExecute = !DataWorker.IsBusy;
        }

        private void UncheckCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataWorker.IsBusy;
        }

        private void UncheckCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Clears the flag on every row in DeviationRows, not only on the currently selected
            // ones.
            foreach (var row in viewModel.DeviationRows)
            {
                row.IsSelected = false;
            }
        }

        private void CheckCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var row in viewModel.DeviationRows)
            {
                row.IsSelected = true;
            }
        }

        private void CheckCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataWorker.IsBusy;
        }

        private void RefreshCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataWorker.IsBusy;
        }

        private void RefreshCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FetchData();
        }

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataWorker.IsBusy;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Apply preferences
            WindowPreferences pref = SerializeUtils.FromXmlString<WindowPreferences>(gsettings.Get(@"WorkPlan_Main", @"WindowPreferences_DeleteDeviation"));
            // When no preferences come back, the window keeps its XAML size and position.
            if (pref != null)
            {
                pref.Apply(this);
            }
            // The first load starts here, after ShowView has set the dates and references on the
            // view model.
            FetchData();
        }

        private void AddAbsenceCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Logger.Debug("AddAbsenceCommand_Executed()");
            // Only selected rows without absence count; e.g. three selected rows that all have
            // absence show the message and nothing is added.
            if (viewModel.SelectedRows.Where(x => !x.HasAbsence).ToList().Count == 0)
            {
                MessageBox.Show(strings.Get("workplan.edit_deviation.messages.no_rows_checked_addabsence"), strings.Get("workplan.edit_deviation.messages.captions.information"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var view = addToAbsenceRowViewFactory.CreateView();
            // If the absence dialog returns false, nothing is changed and no reload happens.
            if (!view.ShowView(viewModel.EmployeeRef)) return;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The lambda receives a parameters object and copies onto it the order and hour
                // activity chosen in the absence dialog.
                viewModel.AddAbsenceForSelected(parameters =>
                {
                    parameters.OrderRef = view.OrderRef;
                    parameters.HourActivityRef = view.HourActivityRef;
                });
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            FetchData();
        }

        private void AddAbsenceCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataWorker.IsBusy;
        }

        private void RemoveAbsenceCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Logger.Debug("RemoveAbsenceCommand_Executed()");
            // Mirror of the add case: only selected rows that already have absence count.
            if (viewModel.SelectedRows.Where(x => x.HasAbsence).ToList().Count == 0)
            {
                MessageBox.Show(strings.Get("workplan.edit_deviation.messages.no_rows_checked_removeabsence"), strings.Get("workplan.edit_deviation.messages.captions.information"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (MessageBox.Show(strings.Get("workplan.edit_deviation.messages.confirm_remove_absence"), strings.Get("workplan.edit_deviation.messages.captions.confirm_remove_absence"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                viewModel.RemoveAbsenceForSelected();
                // Here the reload sits inside the try, so it is skipped when removal throws; since
                // the worker starts asynchronously, the cursor is reset right away.
                FetchData();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void RemoveAbsenceCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataWorker.IsBusy;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Store window preferences in the global settings
            WindowPreferences pref = new WindowPreferences(this);
            // Uses the same section and key that Window_Loaded reads, so the next opening restores
            // this placement.
            gsettings.Set(@"WorkPlan_Main", @"WindowPreferences_DeleteDeviation", SerializeUtils.ToXmlString(pref));
        }

        /// <summary>
        /// The four values are set before ShowDialog because Window_Loaded triggers the load that
        /// reads them; a null dialog result is returned as false.
        /// </summary>
        public bool ShowView(int workPlanRef, DateTime fromDate, DateTime toDate, int employeeRef)
        {
            Logger.Debug("Loading DeleteDeviationsAdditionsInPeriodView.");
            viewModel.WorkPlanRef = workPlanRef;
            viewModel.FromDate = fromDate;
            viewModel.ToDate = toDate;
            viewModel.EmployeeRef = employeeRef;
            return ShowDialog() ?? false;
        }
    }
}
