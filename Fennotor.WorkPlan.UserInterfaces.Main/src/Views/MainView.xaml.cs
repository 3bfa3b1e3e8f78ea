/*
 * Main work plan window: it hosts the injected search and work plan views, turns menu commands
 * into child dialogs, and keeps the view model loaded for the current selection. Selection
 * changes, refresh requests and saves all go through InitiateRefresh, which restarts a 50 ms
 * dispatcher timer; its tick records the focused grid cell and then runs the view model's Refresh
 * on a BackgroundWorker. Navigation-like commands first pass through CheckForUnsavedChanges, and
 * saving is blocked while a refresh is running. Window_Loaded restores stored window and panel
 * preferences and starts the first refresh. Window_Closed stores them again and signals shutdown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Fennotor.Common.Utils.WPF;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.Budget.Views;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.GridUtils;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.Security.Exceptions;
using Fennotor.WorkPlan.Strings;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Helpers;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UI.ViewInterfaces;
using Fennotor.WorkPlan.WorkAssignment.UI.Views;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window, IMainView
    {
        /// <summary>
        /// Also set as the DataContext, and given the invoice-transaction and work-assignment
        /// commands in the constructor.
        /// </summary>
        private readonly MainViewModel viewModel;
        private readonly WorkPlanView workPlanView;
        private readonly SearchView searchView;
        /// <summary>
        /// Supplies the group mode and active selection, and raises the changing and changed events
        /// that drive refreshes.
        /// </summary>
        private readonly ISelection selection;
        private readonly IRefreshRequester refreshRequester;
        private readonly IShutdownObserver shutdownObserver;
        /// <summary>
        /// Section and key settings store for window layout, search panel width and the remembered
        /// default group mode.
        /// </summary>
        private readonly IGSettingsRepository gsettings;

        private readonly IViewFactory<ISplashView> splashViewFactory;
        private readonly IViewFactory<IRecurrenceView> recurrenceViewFactory;
        private readonly IViewFactory<IRecurrenceFormPanelView> recurrenceFormPanelViewFactory;
        private readonly IViewFactory<IFinalizeView> finalizeViewFactory;
        private readonly IViewFactory<ICopyWorkPlanView> copyWorkPlanViewFactory;
        private readonly IViewFactory<IMoveWorkPlanView> moveWorkPlanViewFactory;
        private readonly IViewFactory<IWorkPlanScheduleView> workPlanScheduleViewFactory;
        private readonly IViewFactory<IEmployeeColorSettingsView> employeeColorSettingsViewFactory;
        private readonly IViewFactory<IUnsavedChangesPromptView> unsavedChangesPromptViewFactory;
        private readonly IViewFactory<IGroupModeSelectView> groupModeSelectViewFactory;
        private readonly IViewFactory<IHourImportView> hourImportViewFactory;
        private readonly IViewFactory<IUsersView> usersViewFactory;
        private readonly IViewFactory<IWorkPlanImportView> workPlanImportViewFactory;
        private readonly IViewFactory<IUniReportsView> uniReportsViewFactory;
        private readonly IViewFactory<IInvoiceTransactionsView> invoiceTransactionsViewFactory;
        private readonly IViewFactory<IWorkPlanSettingsView> workPlanSettingsViewFactory;
        private readonly IViewFactory<ILanguageSelectView> languageSelectViewFactory;
        private readonly IViewFactory<IWorkAssignmentMainView> workAssignmentMainViewFactory;

        private readonly IViewFactory<IBudgetMainView> _budgetMainViewFactory;
        private readonly IViewFactory<IRenewBudgetView> _renewBudgetViewFactory;
        private readonly IViewFactory<IRuleRenewalView> _ruleRenewalViewFactory;

        private readonly IRootViewManager rootViewManager;
        private readonly IUniAccessInfo _uniAccessInfo;
        private static readonly ILog Logger = LogProvider.For<MainView>();
        /// <summary>
        /// Replaced before each refresh when keyboard focus is in a grid cell; left as it was
        /// otherwise.
        /// </summary>
        private DataGridCellSelection dataGridCellSelection;
        /// <summary>
        /// Guards SaveCommand_Executed against running again while a save and its dispatcher flush
        /// are still in progress.
        /// </summary>
        private bool isSaving = false;

        /// <summary>
        /// True from RunWorkerAsync until RunWorkerCompleted, so it covers the whole background
        /// refresh.
        /// </summary>
        private bool IsRefreshing => refreshWorker.IsBusy;

        /// <summary>
        /// Used as a debounce: every InitiateRefresh restarts it, and its first tick starts the
        /// actual refresh.
        /// </summary>
        private DispatcherTimer refreshTimer = new DispatcherTimer();
        private BackgroundWorker refreshWorker = new BackgroundWorker();

        public MainView(MainViewModel viewModel, WorkPlanView workPlanView, SearchView searchView,
            ISelection selection, IRefreshRequester refreshRequester,
            IShutdownObserver shutdownObserver, IGSettingsRepository gsettings,
            IViewFactory<ISplashView> splashViewFactory,
            IViewFactory<IRecurrenceView> recurrenceViewFactory,
            IViewFactory<IRecurrenceFormPanelView> recurrenceFormPanelViewFactory,
            IViewFactory<IFinalizeView> finalizeViewFactory,
            IViewFactory<ICopyWorkPlanView> copyWorkPlanViewFactory,
            IViewFactory<IMoveWorkPlanView> moveWorkPlanViewFactory,
            IViewFactory<IWorkPlanScheduleView> workPlanScheduleViewFactory,
            IViewFactory<IEmployeeColorSettingsView> employeeColorSettingsViewFactory,
            IViewFactory<IUnsavedChangesPromptView> unsavedChangesPromptViewFactory,
            IViewFactory<IGroupModeSelectView> groupModeSelectViewFactory,
            IViewFactory<IHourImportView> hourImportViewFactory,
            IViewFactory<IUsersView> usersViewFactory,
            IViewFactory<IWorkPlanImportView> workPlanImportViewFactory,
            IViewFactory<IUniReportsView> uniReportsViewFactory,
            IViewFactory<IInvoiceTransactionsView> invoiceTransactionsViewFactory,
            IViewFactory<IWorkPlanSettingsView> workPlanSettingsViewFactory,
            IViewFactory<ILanguageSelectView> languageSelectViewFactory,
            IViewFactory<IWorkAssignmentMainView> workAssignmentMainViewFactory,
            IViewFactory<IBudgetMainView> budgetMainViewFactory,
            IViewFactory<IRenewBudgetView> renewBudgetViewFactory,
            IViewFactory<IRuleRenewalView> ruleRenewalViewFactory,
            IRootViewManager rootViewManager,
            IUniAccessInfo uniAccessInfo)
        {
            this.viewModel = viewModel;
            this.workPlanView = workPlanView;
            this.searchView = searchView;
            this.selection = selection;
            this.refreshRequester = refreshRequester;
            this.shutdownObserver = shutdownObserver;
            this.gsettings = gsettings;

            this.splashViewFactory = splashViewFactory;
            this.recurrenceViewFactory = recurrenceViewFactory;
            this.recurrenceFormPanelViewFactory = recurrenceFormPanelViewFactory;
            this.finalizeViewFactory = finalizeViewFactory;
            this.copyWorkPlanViewFactory = copyWorkPlanViewFactory;
            this.moveWorkPlanViewFactory = moveWorkPlanViewFactory;
            this.workPlanScheduleViewFactory = workPlanScheduleViewFactory;
            this.employeeColorSettingsViewFactory = employeeColorSettingsViewFactory;
            this.unsavedChangesPromptViewFactory = unsavedChangesPromptViewFactory;
            this.groupModeSelectViewFactory = groupModeSelectViewFactory;
            this.hourImportViewFactory = hourImportViewFactory;
            this.usersViewFactory = usersViewFactory;
            this.workPlanImportViewFactory = workPlanImportViewFactory;
            this.uniReportsViewFactory = uniReportsViewFactory;
            this.invoiceTransactionsViewFactory = invoiceTransactionsViewFactory;
            this.workPlanSettingsViewFactory = workPlanSettingsViewFactory;
            this.languageSelectViewFactory = languageSelectViewFactory;
            this.workAssignmentMainViewFactory = workAssignmentMainViewFactory;
            _budgetMainViewFactory = budgetMainViewFactory;
            _renewBudgetViewFactory = renewBudgetViewFactory;
            _ruleRenewalViewFactory = ruleRenewalViewFactory;
            this.rootViewManager = rootViewManager;
            _uniAccessInfo = uniAccessInfo;
            // DataContext is set before InitializeComponent, so the XAML bindings resolve against
            // the view model as soon as they are built.
            this.DataContext = viewModel;
            InitializeComponent();

            SearchPanelControl.Content = this.searchView;

            WorkPlanViewControl.Content = this.workPlanView;

            // At 50 ms, requests at 0, 30 and 60 ms restart the countdown each time and lead to a
            // single tick at about 110 ms.
            refreshTimer.Interval = TimeSpan.FromMilliseconds(50);
            refreshTimer.Tick += refreshTimer_Tick;

            refreshWorker.DoWork += refreshWorker_DoWork;
            refreshWorker.RunWorkerCompleted += refreshWorker_RunWorkerCompleted;

            // Selection events decide whether a change may proceed and start the reload once it
            // has happened.
            this.selection.SelectionChanging += selection_SelectionChanging;
            this.selection.SelectionChanged += selection_SelectionChanged;
            this.refreshRequester.RefreshRequested += refreshRequester_RefreshRequested;

            // The employee header template replaces the default presenter only in Employee mode.
            // The mode is fixed for the lifetime of this window, because changing it opens a new
            // window.
            if (this.selection.GroupMode == GroupMode.Employee)
            {
                RefSelectorPresenter.ContentTemplate = this.Resources["EmployeeSearchHeaderTemplate"] as DataTemplate;
            }

            // The command objects live on the view model, so XAML binds them there while their
            // handlers stay in this window; CanShowInvoiceTransactions always returns true.
            this.viewModel.ShowInvoiceTransactionsCommand = new DelegateCommand(this.ExecuteShowInvoiceTransactions, this.CanShowInvoiceTransactions);

            this.viewModel.ShowWorkAssignmentsCommand = new DelegateCommand(this.ExecuteShowWorkAssignments, o => true);

        }

        /// <summary>
        /// The command parameter is ignored; a new work assignment view is created on every call.
        /// </summary>
        private void ExecuteShowWorkAssignments(object o)
        {
            var workAssignmentMainView = workAssignmentMainViewFactory.CreateView();
            workAssignmentMainView.ShowView();

        }

        private void refreshWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // This runs on a thread-pool thread, so viewModel.Refresh executes off the UI thread.
            // An exception thrown here is reported by refreshWorker_RunWorkerCompleted.
            viewModel.Refresh();
        }

        /// <summary>
        /// Runs on the UI thread after Refresh finishes or throws. A failure is shown only as the
        /// exception's message in an error box.
        /// </summary>
        private void refreshWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, SharedStrings.GetString("workplan.common.captions.error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Walks up the visual tree from the focused DataCell to the grid that contains it and
        /// records that grid's cell selection before the reload. If focus is not in a cell or no
        /// grid is found, the previous record is kept.
        /// </summary>
        private void SaveCellSelection()
        {
            var element = Keyboard.FocusedElement;

            if (element is Xceed.Wpf.DataGrid.DataCell)
            {
                var parent = VisualTreeHelper.GetParent(element as Xceed.Wpf.DataGrid.DataCell);

                // The type comparison is exact, so a class derived from DataGridControl does not
                // end the walk.
                while (parent != null && parent.GetType() != typeof(Xceed.Wpf.DataGrid.DataGridControl))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                if (parent == null)
                    return;

                var grid = (parent as Xceed.Wpf.DataGrid.DataGridControl);

                dataGridCellSelection = new DataGridCellSelection(grid);
            }
        }

        /// <summary>
        /// If a refresh is still running, the timer keeps going and tries again on the next 50 ms
        /// tick, so a late request is delayed rather than lost.
        /// </summary>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            if (IsRefreshing) return;

            (sender as DispatcherTimer).Stop();

            // Keyboard focus can only be read here on the UI thread, before the work moves to the
            // background thread.
            SaveCellSelection();
            // The IsRefreshing check above keeps RunWorkerAsync from being called on a busy
            // worker, which would throw.
            refreshWorker.RunWorkerAsync();
        }

        #region InitiateRefresh
        /// <summary>
        /// Stop followed by Start resets the countdown. A burst of requests therefore collapses
        /// into one refresh 50 ms after the last one.
        /// </summary>
        private void InitiateRefresh()
        {
            refreshTimer.Stop();
            refreshTimer.Start();
        }
        #endregion

        #region selection_SelectionChanging
        private void selection_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            // Moving within the same group and the same week (the same Monday) changes nothing that
            // is loaded. The change is cancelled outright, with no unsaved-changes prompt and no
            // refresh.
            if (e.OldSelection.GroupRef == e.NewSelection.GroupRef
                && e.OldSelection.Date.DateByDayOfWeek(DayOfWeek.Monday).Date == e.NewSelection.Date.DateByDayOfWeek(DayOfWeek.Monday).Date)
            {
                e.Cancel = true;
                return;
            }

            // For any other change, unsaved edits must be committed, saved or discarded first. A
            // cancelled prompt or a refused save cancels the change, so the edited data stays on
            // screen.
            if (!CheckForUnsavedChanges())
            {
                e.Cancel = true;
                return;
            }
        }
        #endregion

        #region selection_SelectionChanged
        private void selection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InitiateRefresh();
        }
        #endregion

        #region refreshRequester_RefreshRequested
        /// <summary>
        /// Other components ask for a reload through the refresh requester, and the reload goes
        /// through the same debounce as a selection change.
        /// </summary>
        private void refreshRequester_RefreshRequested(object sender, EventArgs e)
        {
            InitiateRefresh();
        }
        #endregion

        #region ShowView
        /// <summary>
        /// Modal: the call returns only after the window has closed.
        /// </summary>
        public void ShowView()
        {
            ShowDialog();
        }
        #endregion

        #region ExitCommand_Executed
        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Exit is abandoned if the user cancels the unsaved-changes prompt or the pending edit
            // cannot be committed.
            if (!CheckForUnsavedChanges()) return;

            Logger.Info("User executed exit command.");

            Close();
        }

        #endregion

        #region CreateRuleCommand_Executed
        private void CreateRuleCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!CheckForUnsavedChanges()) return;

            // Both views are created once, outside the loop, so the same instances are shown again
            // after a failed creation.
            var recurrenceFormPanelView = recurrenceFormPanelViewFactory.CreateView();
            var recurrenceView = recurrenceViewFactory.CreateView();

            // The loop ends when the user closes the dialog without confirming or when the rule is
            // created. A budget or access exception from CreateNewRule shows the dialog again.
            while (true)
            {
                var result = recurrenceView.ShowView("Ny regel", recurrenceFormPanelView);
                if (!result) return;

                var parameters = new NewRuleParameters
                {
                    OrderRef = recurrenceFormPanelView.OrderRef,
                    EmployeeRef = recurrenceFormPanelView.EmployeeRef,
                    HourActivityRef = recurrenceFormPanelView.HourActivityRef,
                    Amount = recurrenceFormPanelView.Amount,
                    FromTime = recurrenceFormPanelView.FromTime,
                    ToTime = recurrenceFormPanelView.ToTime,
                    RecurrencePattern = recurrenceView.RecurrencePattern
                };

                try
                {
                    viewModel.CreateNewRule(parameters);

                    // Goes through the refresh requester, whose RefreshRequested event this window
                    // handles with InitiateRefresh.
                    refreshRequester.RequestRefresh();
                }
                catch (WorkPlanBudgetNotValidException)
                {
                    continue;
                }
                catch (WorkPlanNoAccessException)
                {
                    continue;
                }


                break;
            }
        }
        #endregion

        private void SaveCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A save started during a background refresh is ignored, because the refresh reloads
            // the view model being saved.
            if (isSaving || IsRefreshing)
                return;

            isSaving = true;
            
            try
            {
                // Commits any cell edit in progress first. If that fails, nothing is saved; the
                // finally block still clears isSaving.
                if (!GridUtil.EnsureEndEdit())
                    return;

                if (!viewModel.HasChanges())
                    return;

                viewModel.Save();
                // Reloads after a successful save so the grid shows the stored state.
                InitiateRefresh();
            }
            catch (WorkPlanBudgetNotValidException)
            {
                // Save has shown why; the edits stay in the grid.
            }
            finally
            {
                // A synchronous Invoke at Background priority returns only after queued
                // higher-priority dispatcher work has run, so isSaving stays set while that work
                // is processed.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        // This is needed because BeginEdit is asynchronous
                        // and is therefore fired after the fact if the user is pressing Enter for example.
                        // The dispatcher is supposed to allow the bindings to update before the flag is removed.
                    }));
                isSaving = false;
            }
        }

        /// <summary>
        /// Always enabled; the guards against saving during a save or refresh are in
        /// SaveCommand_Executed.
        /// </summary>
        private void SaveCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OpenFinalizeViewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!CheckForUnsavedChanges()) return;

            // Only a confirmed finalize triggers a reload and, when AutoShowHourImportView is set,
            // the hour import dialog right afterwards.
            if (finalizeViewFactory.CreateView().ShowView())
            {
                refreshRequester.RequestRefresh();
                if (viewModel.AutoShowHourImportView)
                    OpenHourImportView();
            }
        }

        private void OpenHourImportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenHourImportView();
        }

        private void OpenUsersCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OpenUsersView();
        }

        private void OpenWorkPlanImportCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Import, schedule, colour, report, hour import and users dialogs open without the
            // unsaved-changes check. Only the finalize, group mode, rule, exit and client commands
            // run it.
            workPlanImportViewFactory.CreateView().ShowView();
        }

        private void OpenScheduleViewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            workPlanScheduleViewFactory.CreateView().ShowView();
        }

        private void OpenGroupModeSelectorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!CheckForUnsavedChanges()) return;

            var oldGroupMode = selection.GroupMode;

            var groupModeSelectView = groupModeSelectViewFactory.CreateView();
            groupModeSelectView.GroupMode = oldGroupMode;
            if (!groupModeSelectView.ShowView()) return;

            // The remembered default is stored as the enum's integer text, even when the mode
            // chosen is the same as the current one.
            if (groupModeSelectView.IsRememberChecked)
            {
                gsettings.Set("TimWorkPlanMain", "DefaultGroupMode", Convert.ToString((int)groupModeSelectView.GroupMode));
            }

            // Choosing the current mode changes nothing else; only a different mode replaces the
            // window.
            if (groupModeSelectView.GroupMode == oldGroupMode) return;

            // Preferences are stored before the new window opens. Close then raises Closed, so
            // Window_Closed also calls SavePreferences and shutdownObserver.Shutdown.
            SavePreferences();

            rootViewManager.OpenWorkPlan(groupModeSelectView.GroupMode, 0);

            Close();
        }

        private void OpenEmployeeColorSettingsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            employeeColorSettingsViewFactory.CreateView().ShowView();
        }

        private void OpenReportsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            uniReportsViewFactory.CreateView().ShowView();
        }

        private void OpenHourImportView()
        {
            hourImportViewFactory.CreateView().ShowView();
        }

        private void OpenUsersView()
        {
            usersViewFactory.CreateView().ShowView();
        }

        /// <summary>
        /// Stores the window placement as XML, the search panel width as text, and the work plan
        /// view's own preferences.
        /// </summary>
        private void SavePreferences()
        {
            Logger.Debug("Saving window preferences.");

            var windowPreferences = new WindowPreferences(this);

            gsettings.Set("WorkPlan_Main", "WindowPreferences", windowPreferences.ToXmlString());

            // The width is written with ToString and read back in Window_Loaded with
            // double.TryParse, both using the current culture.
            gsettings.Set("WorkPlan_Main", "SearchPanelWidth", SearchPanelColumn.Width.Value.ToString());

            workPlanView.SavePreferences();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.Debug("Main view loaded.");

            // When the stored XML yields null, the window keeps the size and position set in XAML.
            var windowPreferences = gsettings.Get("WorkPlan_Main", "WindowPreferences").FromXmlString<WindowPreferences>();
            if (windowPreferences != null)
            {
                windowPreferences.Apply(this);
            }

            double width;
            // With no stored width the default is empty, which fails TryParse and leaves the XAML
            // width. A stored "250" becomes a 250 pixel column.
            if (double.TryParse(gsettings.GetDefault("WorkPlan_Main", "SearchPanelWidth", string.Empty), out width))
            {
                SearchPanelColumn.Width = new GridLength(width, GridUnitType.Pixel);
            }

            // We need to refresh to ensure that the window loads the data.
            // This can not be called though, until the window has been loaded.
            if (selection.ActiveSelection.GroupRef != 0)
            {
                InitiateRefresh();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Logger.Info("Main view closed.");

            // Stores the layout so the next window opened, including one opened by a group mode
            // change, can restore it.
            SavePreferences();

            shutdownObserver.Shutdown();
        }

        private void ChangeClientCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!CheckForUnsavedChanges()) return;

            Logger.Info("Changing client. Deleting default client from registry and closing.");

            try
            {
                // Removes the startup subtree under the current user's registry hive, then closes
                // the window.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Fennotor AS\WorkPlanV2\Startup");
            }
            catch (ArgumentException)
            {
                // Do nothing.
                // This exception may be raised when deleting subkey tree.
                // We do not care if its done or not.
            }

            Close();
        }

        /// <summary>
        /// Returns true when the caller may go on: the pending grid edit was committed and there
        /// were no changes, or they were saved or discarded. Returns false if the edit could not be
        /// ended, the user cancels, a refresh is running, the save is refused, or the prompt
        /// returns any other value.
        /// </summary>
        private bool CheckForUnsavedChanges()
        {
            if (!GridUtil.EnsureEndEdit())
                return false;

            if (!viewModel.HasChanges()) return true;

            var result = unsavedChangesPromptViewFactory.CreateView().ShowView();

            switch (result)
            {
                case UnsavedChangesResponse.Save:
                    // A refused save has shown why and keeps the edits; the caller does not
                    // proceed. As with the save command, nothing is saved while a background
                    // refresh reloads the view model.
                    if (IsRefreshing)
                        return false;
                    try
                    {
                        viewModel.Save();
                    }
                    catch (WorkPlanBudgetNotValidException)
                    {
                        return false;
                    }
                    return true;

                case UnsavedChangesResponse.Discard:
                    return true;

                case UnsavedChangesResponse.Cancel:
                    return false;

                // Any response other than the three handled ones is treated like Cancel.
                default:
                    return false;
            }
        }

        private void NextWeekCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            viewModel.NextWeek();
        }

        private void PreviousWeekCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            viewModel.PreviousWeek();
        }

        private void SelectTodayCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var today = DateTime.Today;
            // Setting DisplayDate as well as SelectedDate makes the calendar show the month that
            // contains today.
            Calendar.SelectedDate = today;
            Calendar.DisplayDate = today;
        }

        private bool CanShowInvoiceTransactions(object o)
        {
            return true;
        }

        private void ExecuteShowInvoiceTransactions(object o)
        {
            // The selected group reference is passed as an order or an employee reference,
            // depending on the group mode. In Order mode with GroupRef 42 the call is ShowView(42,
            // 0); in Employee mode it is ShowView(0, 42).
            var groupMode = this.selection.GroupMode;
            var selectedGroupRef = this.selection.ActiveSelection.GroupRef;
            var view = this.invoiceTransactionsViewFactory.CreateView();

            var orderRef = groupMode == GroupMode.Order ? selectedGroupRef : 0;
            var employeeRef = groupMode == GroupMode.Employee ? selectedGroupRef : 0;

            // The window reloads only when the dialog returns true.
            if (view.ShowView(orderRef, employeeRef))
            {
                this.refreshRequester.RequestRefresh();
            }
        }

        private void AboutCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            splashViewFactory.CreateView().ShowView();
        }

        private void OpenSettingsCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            workPlanSettingsViewFactory.CreateView().ShowView();
        }

        private void OpenSettingsCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The settings dialog is enabled only for administrators.
            e.CanExecute = _uniAccessInfo.IsAdmin;
        }

        private void SelectLanguageCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            languageSelectViewFactory.CreateView().ShowView();
        }

        private void OpenCopyWorkPlanCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the employee of the current week row, or 0 when there is none. The window
            // reloads only if the dialog returns true.
            var employeeRef = viewModel.WorkPlanViewModel.CurrentWeekRow?.EmployeeRef ?? 0;
            var viewResult = copyWorkPlanViewFactory.CreateView().ShowView(employeeRef);

            if (viewResult)
            {
                refreshRequester.RequestRefresh();
            }
        }

        private void OpenMoveWorkPlanCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same employee lookup and reload rule as the copy command.
            var employeeRef = viewModel.WorkPlanViewModel.CurrentWeekRow?.EmployeeRef ?? 0;
            var viewResult = moveWorkPlanViewFactory.CreateView().ShowView(employeeRef);

            if (viewResult)
            {
                refreshRequester.RequestRefresh();
            }
        }

        private void OpenBudgetsViewCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _budgetMainViewFactory.CreateView().ShowView();
        }

        private void OpenRenewBudgetViewCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _renewBudgetViewFactory.CreateView().ShowView();
        }

        private void OpenRuleRenewalViewCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _ruleRenewalViewFactory.CreateView().ShowView();
        }

        private void OpenBudgetsViewCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The budget and budget-renewal commands are enabled only with budget access. Rule
            // renewal has no CanExecute handler here.
            e.CanExecute = _uniAccessInfo.HasBudgetAccess;
        }

        private void OpenRenewBudgetViewCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _uniAccessInfo.HasBudgetAccess;
        }
    }
}
