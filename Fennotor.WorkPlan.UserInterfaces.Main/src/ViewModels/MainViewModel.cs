/*
 * Backs the main window: it exposes the title, the current group reference and date, week labels,
 * notifications and feature flags, and it offers rule creation, save, refresh and week navigation.
 * GroupRef and SelectedDate mirror the shared ISelection. Their setters push a new
 * SelectionParameters into it, and selection_SelectionChanged writes the selection's values back,
 * with equality guards ending the round trip. Saving and refreshing are handed to the
 * WorkPlanViewModel, while CreateNewRule opens its own work plan database, builds rules and rows,
 * checks the budget and saves. The constructor must assign the services before it touches GroupRef
 * and SelectedDate, because their setters use them.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Controls;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Data.Main.UserActions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.Security;
using Fennotor.WorkPlan.Security.Exceptions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.EventArguments;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.Strings;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    public class MainViewModel : INotifyPropertyChanged
    {
        private static readonly ILog Logger = LogProvider.For<MainViewModel>();

        private IConnectionFactory connectionFactory;
        private IWorkPlanDbSource workPlanDbSource;
        private IUniLoginInfo uniLoginInfo;
        private ISettingsRepository settings;
        private IUserActionLogger userActionLogger;
        private IMessageBoxService messageBoxService;
        private ISelection selection;
        private IUserNotifier userNotifier;

        private string _TitleText;
        private bool _AutoShowHourImportView;
        private WorkPlanViewModel _WorkPlanViewModel;
        private SearchViewModel _SearchViewModel;
        private readonly IAccessProvider accessProvider;
        private readonly IStringProvider strings;
        /// <summary>
        /// Mirrors selection.ActiveSelection.GroupRef and is written only inside the GroupRef
        /// setter.
        /// </summary>
        private int groupRef;
        /// <summary>
        /// Mirrors selection.ActiveSelection.Date and is written only inside the SelectedDate
        /// setter.
        /// </summary>
        private DateTime selectedDate;
        private INotificationsSource _NotificationsSource;
        private ICommand _ShowInvoiceTransactionsCommand;
        private ICommand _ShowWorkAssignmentsCommand;

        public string TitleText
        {
            get { return _TitleText; }
            private set
            {
                if (string.Equals(_TitleText, value, StringComparison.Ordinal)) return;
                _TitleText = value;
                OnPropertyChanged("TitleText");
            }
        }
        public bool AutoShowHourImportView
        {
            get { return _AutoShowHourImportView; }
            private set
            {
                if (_AutoShowHourImportView == value)
                    return;
                _AutoShowHourImportView = value;
                OnPropertyChanged("AutoShowHourImportView");
            }
        }
        /// <summary>
        /// Read once in the constructor, unlike IsApprovalEnabled and IsUsersEnabled, which read
        /// settings on every get.
        /// </summary>
        public bool IsExperimentalFeaturesEnabled { get; }

        /// <summary>
        /// Gets the work plan data grid view.
        /// </summary>
        /// <value>The work plan data grid view.</value>
        public WorkPlanViewModel WorkPlanViewModel
        {
            get { return _WorkPlanViewModel; }
            private set
            {
                if (Equals(_WorkPlanViewModel, value)) return;
                _WorkPlanViewModel = value;
                OnPropertyChanged("WorkPlanViewModel");
            }
        }

        /// <summary>
        /// Gets the search view.
        /// </summary>
        /// <value>The search view.</value>
        public SearchViewModel SearchViewModel
        {
            get { return _SearchViewModel; }
            private set
            {
                if (Equals(_SearchViewModel, value)) return;
                _SearchViewModel = value;
                OnPropertyChanged("SearchViewModel");
            }
        }

        /// <summary>
        /// Group reference in currently shown group mode (e.g. 7100123).
        /// </summary>
        public int GroupRef
        {
            get { return groupRef; }
            set
            {
                if (groupRef == value)
                    return;

                var newGroupRef = value;

                // Only Order and Employee modes check read access; any other mode accepts the
                // value without a check.
                if (selection.GroupMode == GroupMode.Order)
                {
                    var orderRef = newGroupRef;
                    var orderAccess = accessProvider.GetOrderAccess(orderRef);
                    if (!orderAccess.CanRead)
                    {
                        // Denied access notifies and returns before groupRef changes, so the field
                        // and the selection keep the old value and no change is raised.
                        userNotifier.Notify(NotificationType.Error, string.Format(strings.Get("workplan.main.messages.error_order_no_access"), orderRef));
                        return;
                    }
                }
                else if (selection.GroupMode == GroupMode.Employee)
                {
                    var employeeRef = newGroupRef;
                    var employeeAccess = accessProvider.GetEmployeeAccess(employeeRef);
                    if (!employeeAccess.CanRead)
                    {
                        userNotifier.Notify(NotificationType.Error, string.Format(strings.Get("workplan.main.messages.error_order_no_access"), employeeRef));
                        return;
                    }
                }

                groupRef = newGroupRef;
                OnPropertyChanged("GroupRef");
                // Copies the active selection and replaces only GroupRef, so the date and the
                // other parameters stay as they are.
                var newSelectionParameters = new SelectionParameters(selection.ActiveSelection) {GroupRef = newGroupRef};
                selection.SetSelection(newSelectionParameters);
                // A cancelled change leaves the old selection in force, and the header shows it.
                if (selection.ActiveSelection.GroupRef != newGroupRef)
                {
                    groupRef = selection.ActiveSelection.GroupRef;
                    OnPropertyChanged("GroupRef");
                }
            }
        }
        /// <summary>
        /// Selected date
        /// </summary>
        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                // DateTime equality compares the value, so setting the same date again does
                // nothing.
                if (Equals(selectedDate, value)) return;
                selectedDate = value;
                // WeekText and DateRangeText are computed from SelectedDate, so they are raised
                // along with it.
                OnPropertyChanged("WeekText");
                OnPropertyChanged("DateRangeText");
                OnPropertyChanged("SelectedDate");

                var newSelectionParameters = new SelectionParameters(selection.ActiveSelection) {Date = value};
                selection.SetSelection(newSelectionParameters);
                // The same rollback as in GroupRef: if the selection kept another date, the field
                // and the derived texts are reset to that date.
                if (selection.ActiveSelection.Date != value)
                {
                    selectedDate = selection.ActiveSelection.Date;
                    OnPropertyChanged("WeekText");
                    OnPropertyChanged("DateRangeText");
                    OnPropertyChanged("SelectedDate");
                }
            }
        }
        /// <summary>
        /// The week number of the selected date.
        /// </summary>
        public string WeekText
        {
            // Joins the localized week label and the number from GetWeekNumber, separated by a
            // space.
            get { return string.Format("{0} {1}", strings.Get("workplan.main.labels.week"), SelectedDate.GetWeekNumber()); }
        }
        /// <summary>
        /// The date range of the selected date.
        /// </summary>
        public string DateRangeText
        {
            // Shows the Monday and the Sunday that DateByDayOfWeek gives for the selected date,
            // each in the current culture's short date format, inside parentheses.
            get { return string.Format("({0:d} - {1:d})", SelectedDate.DateByDayOfWeek(DayOfWeek.Monday), SelectedDate.DateByDayOfWeek(DayOfWeek.Sunday)); }
        }
        /// <summary>
        /// Source of shown user notifications
        /// </summary>
        public INotificationsSource NotificationsSource
        {
            get { return _NotificationsSource; }
            private set
            {
                if (Equals(_NotificationsSource, value)) return;
                _NotificationsSource = value;
                OnPropertyChanged("NotificationsSource");
            }
        }
        /// <summary>
        /// Command triggered when view should show invoice transactions.
        /// </summary>
        public ICommand ShowInvoiceTransactionsCommand
        {
            get { return _ShowInvoiceTransactionsCommand; }
            set
            {
                if (Equals(_ShowInvoiceTransactionsCommand, value)) return;
                _ShowInvoiceTransactionsCommand = value;
                OnPropertyChanged("ShowInvoiceTransactionsCommand");
            }
        }
        /// <summary>
        /// Command triggered when view should show work assignments.
        /// </summary>
        public ICommand ShowWorkAssignmentsCommand
        {
            get { return _ShowWorkAssignmentsCommand; }
            set
            {
                if (Equals(_ShowWorkAssignmentsCommand, value)) return;
                _ShowWorkAssignmentsCommand = value;
                OnPropertyChanged("ShowWorkAssignmentsCommand");
            }
        }

        public MainViewModel(
            WorkPlanViewModel workPlanViewModel,
            SearchViewModel searchViewModel,
            IConnectionFactory connectionFactory,
            IWorkPlanDbSource workPlanDbSource,
            IUniLoginInfo uniLoginInfo,
            ISettingsRepository settings,
            IUserActionLogger userActionLogger,
            IMessageBoxService messageBoxService,
            ISelection selection,
            IUserNotifier userNotifier,
            IAccessProvider accessProvider,
            IStringProvider strings
            )
        {
            WorkPlanViewModel = workPlanViewModel;
            SearchViewModel = searchViewModel;

            this.connectionFactory = connectionFactory;
            this.workPlanDbSource = workPlanDbSource;
            this.uniLoginInfo = uniLoginInfo;
            this.settings = settings;
            this.userActionLogger = userActionLogger;
            this.messageBoxService = messageBoxService;
            this.selection = selection;
            this.userNotifier = userNotifier;
            this.accessProvider = accessProvider;
            this.strings = strings;

            // Wraps the notifier so that views receive only the message text of each notification.
            this.NotificationsSource = new UserNotificationsSource(this.userNotifier);
            // These go through the property setters, so the access check and SetSelection also run
            // for the initial values; an active GroupRef of 0 returns at once, since the field
            // starts at 0.
            this.GroupRef = this.selection.ActiveSelection.GroupRef;
            this.SelectedDate = this.selection.ActiveSelection.Date;

            // The as cast yields null for any result that is not a string, and string.Format then
            // leaves the company part of the title empty.
            var companyName = connectionFactory.ExecuteScalar("SELECT TOP 1 Navn FROM y..BEDRIFT;") as string;
            // The title reads: window title, " : " and the company, " / " and the client year,
            // then " - " and the user name.
            TitleText = string.Format("{0} : {1} / {2} - {3}", strings.Get("workplan.main.window_title"), companyName, this.uniLoginInfo.ClientYear, this.uniLoginInfo.UserName);
            AutoShowHourImportView = settings.GetBool("workplan.autoshow_import_gui");
            IsExperimentalFeaturesEnabled = settings.GetBool("workplan.enable_experimental_features");

            // Subscribed only after the initial GroupRef and SelectedDate are set, so the
            // SetSelection calls above cannot reach selection_SelectionChanged.
            this.selection.SelectionChanged += selection_SelectionChanged;

            Logger.InfoFormat("WorkPlan V2 started. Version: {Version}", ProjectVersion.FullVersion);
        }

        void selection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Values that already equal the fields stop at the setters' guards, so changes started
            // by this view model end here; other values go through the access check and
            // SetSelection again.
            GroupRef = e.NewSelection.GroupRef;
            SelectedDate = e.NewSelection.Date;
        }

        public void CreateNewRule(NewRuleParameters newRuleParameters)
        {
            Logger.InfoFormat("Creating new rule: {Parameters}", newRuleParameters);
            // Creating a rule needs write access to the order, not just read access; without it
            // the user is notified and the exception stops the method before any database work.
            var orderAccess = accessProvider.GetOrderAccess(newRuleParameters.OrderRef);
            if (!orderAccess.CanWrite)
            {
                userNotifier.Notify(NotificationType.Error, string.Format(strings.Get("workplan.main.messages.error_order_no_access"), newRuleParameters.OrderRef));
                throw new WorkPlanNoAccessException(string.Format("User does not have access to order no. {0}.", newRuleParameters.OrderRef));
            }

            var recurrencePattern = newRuleParameters.RecurrencePattern;
            // The using declaration disposes the database when the method ends, also when a budget
            // or other exception is thrown before Save.
            using var wpDB = workPlanDbSource.CreateWorkPlanDb();
            wpDB.Open();

            // Inserts a single work plan of type Rule; every rule created below points to it, and
            // its date span comes from the recurrence pattern.
            var workPlan = wpDB.InsertWorkPlan(WorkPlanRegType.Rule, "Repeterende regel");
            workPlan.StartDate = recurrencePattern.DateStart;
            workPlan.EndDate = recurrencePattern.DateEnd;

            workPlan.EmployeeRef = newRuleParameters.EmployeeRef;
            workPlan.OrderRef = newRuleParameters.OrderRef;
            workPlan.HourActivityRef = newRuleParameters.HourActivityRef;

            // Runs after the employee, order and activity refs are set, so it sees them.
            wpDB.FillInDefaultValues(workPlan);

            var wpFromTime = newRuleParameters.FromTime.ToSqlTime();
            var wpToTime = newRuleParameters.ToTime.ToSqlTime();

            // A weekly pattern is split into one rule per weekday: a pattern for Monday and
            // Wednesday gives two rules, one with only Monday and one with only Wednesday. A
            // weekly pattern with no weekdays creates no rule.
            if (recurrencePattern.Frequency == SimpleRecurrenceFrequency.Weekly)
            {
                // The copy is cleared and refilled on each pass, so the caller's recurrencePattern
                // keeps all its weekdays.
                var recurrencePatternCopy = recurrencePattern.Clone() as SimpleRecurrencePattern;
                foreach (var weekday in recurrencePattern.WeekDays) {
                    recurrencePatternCopy.WeekDays.Clear();
                    recurrencePatternCopy.WeekDays.Add(weekday);
                    var rule = wpDB.CreateWorkPlanRule();
                    rule.WorkPlan = workPlan;
                    rule.Amount = newRuleParameters.Amount;
                    rule.FromTime = wpFromTime;
                    rule.ToTime = wpToTime;
                    wpDB.SetRulePattern(rule, recurrencePatternCopy);
                    wpDB.GenerateRuleRows(rule);
                }
            }
            else
            {
                var rule = wpDB.CreateWorkPlanRule();
                rule.WorkPlan = workPlan;
                rule.Amount = newRuleParameters.Amount;
                rule.FromTime = wpFromTime;
                rule.ToTime = wpToTime;
                wpDB.SetRulePattern(rule, recurrencePattern);
                wpDB.GenerateRuleRows(rule);
            }

            // Checks all rows that the rules of this work plan generated.
            var budgetValidationResult = wpDB.CheckBudget(workPlan.Rows);

            if (!budgetValidationResult.IsValid)
            {
                messageBoxService.MessageBox(strings.Get("workplan.main.messages.invalid_budget") + " " + budgetValidationResult.Description, strings.Get("workplan.main.messages.captions.budget_error"), MessageBoxImage.None);

                // When the budget check fails, the message box is shown first. A setting of 0 then
                // aborts with the exception, so Save is never called, while any other value saves
                // anyway.
                var allowExceed = settings.GetInt("workplan.budget.allow_exceed");
                if (allowExceed == 0)
                    throw new WorkPlanBudgetNotValidException(budgetValidationResult);
            }

            wpDB.Save();

            // Logged only after Save succeeds, with the new work plan's Id.
            userActionLogger.UserAction(new CreateRuleUserAction(workPlan.Id));
        }

        public void Refresh()
        {
            this.WorkPlanViewModel.Refresh();
        }

        public bool HasChanges()
        {
            return this.WorkPlanViewModel.HasChanges();
        }

        public void Save()
        {
            Logger.Info("Saving changes.");
            // With nothing changed, neither the save nor the success notification runs.
            if (!this.HasChanges())
            {
                Logger.Debug("No changes found. Short-circuiting save.");
                return;
            }
            this.WorkPlanViewModel.Save();
            this.userNotifier.Notify(NotificationType.Success, strings.Get("workplan.main.messages.save_complete"));
        }

        public void NextWeek()
        {
            var selectionParameters = this.selection.ActiveSelection;
            // Moves the date by seven days, e.g. a Wednesday goes to the next Wednesday, and keeps
            // the group; SelectedDate is not set here but follows through
            // selection_SelectionChanged when the selection raises its event.
            var newSelectionParameters = new SelectionParameters(selectionParameters) {Date = selectionParameters.Date.AddDays(7)};
            Logger.DebugFormat("Next week (Date = {Date}, GroupRef = {GroupRef})", newSelectionParameters.Date, newSelectionParameters.GroupRef);
            this.selection.SetSelection(newSelectionParameters);
        }

        public void PreviousWeek()
        {
            var selectionParameters = this.selection.ActiveSelection;
            // The same as NextWeek, seven days back.
            var newSelectionParameters = new SelectionParameters(selectionParameters) { Date = selectionParameters.Date.AddDays(-7) };
            Logger.DebugFormat("Previous week (Date = {Date}, GroupRef = {GroupRef})", newSelectionParameters.Date, newSelectionParameters.GroupRef);
            this.selection.SetSelection(newSelectionParameters);
        }

        public bool IsApprovalEnabled
        {
            get { return this.settings.GetBool("workplan.approval.enabled"); }
        }

        public bool IsUsersEnabled
        {
            get { return this.settings.GetBool("workplan.users.enabled"); }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Adapts IUserNotifier to INotificationsSource, forwarding each received notification's
        /// message as a NotificationEventArgs.
        /// </summary>
        private class UserNotificationsSource : INotificationsSource
        {
            public event EventHandler<NotificationEventArgs> NotificationReceived;

            public UserNotificationsSource(IUserNotifier userNotifier)
            {
                userNotifier.NotificationReceived += userNotifier_NotificationReceived;
            }

            void userNotifier_NotificationReceived(object sender, NotificationReceivedEventArgs e)
            {
                // With no subscribers, the notification is dropped.
                if (NotificationReceived != null)
                    NotificationReceived(this, new NotificationEventArgs(e.Message));
            }
        }
    }
}
