/*
 * Holds the editable week grid and drives its cycle. Refresh fetches the rows for the selection's
 * date and group, stores a string snapshot of each row and replaces the collection. IsChanged
 * compares a live row against that snapshot, and Save writes the changed rows, runs the budget
 * check over every touched row before calling db.Save, and then takes new snapshots. The delete,
 * end-date and copy-rule commands act on the command parameter or the current row. They first make
 * the user save or discard pending edits through RequireSave, and afterwards ask for a refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.UserActions;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Prompts;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The week grid: one row per plan of the selected order or employee in the selected week, and
    /// the detail tabs below it. A row counts as changed when its fields or day amounts differ from
    /// what was fetched; Save writes those.
    /// </summary>
    public class WorkPlanViewModel : ViewModelBase
    {
        private static readonly ILog Logger = LogProvider.For<WorkPlanViewModel>();

        private readonly ISelection selection;
        private readonly IWeekViewRowSource weekViewRowSource;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IRefreshRequester refreshRequester;
        private readonly ISettingsRepository settings;
        private readonly IUserActionLogger userActionLogger;
        private readonly IStringProvider strings;
        private readonly IUserNotifier userNotifier;
        private readonly IEndDateCalculationService endDateCalculationService;

        /// <summary>
        /// Snapshot string per fetched row. A row missing from this dictionary was added after the
        /// fetch.
        /// </summary>
        private Dictionary<WeekViewRow, string> fetchedRows = new Dictionary<WeekViewRow, string>();
        private ObservableCollection<WeekViewRow> weekViewRows = new ObservableCollection<WeekViewRow>();
        private WeekViewRow currentWeekRow;
        private DateTime[] weekDates;
        private ICommand showCreateDeviationPeriodCommand;
        private ICommand showDeviationViewCommand;
        private ICommand showFindSubstituteViewCommand;
        private ICommand showEditAbsenceViewCommand;
        private ICommand showExtraJobsCommand;
        private ICommand openOrderInNewWindow;
        private ICommand openEmployeeInNewWindow;

        public WorkPlanViewModel(ISelection selection, IWeekViewRowSource weekViewRowSource, IWorkPlanDbSource workPlanDbSource,
            IRefreshRequester refreshRequester, ISettingsRepository settings, IUserActionLogger userActionLogger,
            IStringProvider strings, IUserNotifier userNotifier, IEndDateCalculationService endDateCalculationService,
            IEnumerable<IDetailTabViewModel> detailTabViewModels)
        {
            this.selection = selection;
            this.weekViewRowSource = weekViewRowSource;
            this.workPlanDbSource = workPlanDbSource;
            this.refreshRequester = refreshRequester;
            this.settings = settings;
            this.userActionLogger = userActionLogger;
            this.strings = strings;
            this.userNotifier = userNotifier;
            this.endDateCalculationService = endDateCalculationService;
            // The container hands out a new set of tabs on every enumeration, so one set is kept.
            DetailTabViewModels = detailTabViewModels.ToList();
            // Computed here so WeekDates is set before the first Refresh. The grid stays empty
            // until Refresh runs.
            WeekDates = GetWeekDates();

            // Each command acts on its parameter when that is a WeekViewRow, and otherwise on
            // CurrentWeekRow. The two rule commands are enabled only for rule rows that are
            // already stored.
            DeleteWorkPlanCommand = new DelegateCommand(o => DeleteWorkPlan(RowOf(o)), o => RowOf(o) != null);
            SetRuleEndDateCommand = new DelegateCommand(o => SetRuleEndDate(RowOf(o)), o => IsSavedRule(RowOf(o)));
            CreateRuleBasedOnRuleCommand = new DelegateCommand(o => CreateRuleBasedOnRule(RowOf(o)), o => IsSavedRule(RowOf(o)));
        }

        public ObservableCollection<WeekViewRow> WeekViewRows
        {
            get { return weekViewRows; }
            private set { Set(ref weekViewRows, value); }
        }

        public WeekViewRow CurrentWeekRow
        {
            get { return currentWeekRow; }
            set { Set(ref currentWeekRow, value); }
        }

        /// <summary>
        /// Monday to Sunday of the selected week.
        /// </summary>
        public DateTime[] WeekDates
        {
            get { return weekDates; }
            private set { Set(ref weekDates, value); }
        }

        public bool IsFetching { get; private set; }

        public IEnumerable<IDetailTabViewModel> DetailTabViewModels { get; }

        /// <summary>
        /// Assigned by the view. Each prompt is called without a null check, so it must be set
        /// before the command or method that uses it runs.
        /// </summary>
        public IPrompt<UnsavedChangesPromptArgs> UnsavedChangesPrompt { get; set; }
        public IPrompt<ConfirmDeleteWorkPlanPromptArgs> ConfirmDeleteWorkPlanPrompt { get; set; }
        public IPrompt<CreateRuleRecurrencePromptArgs> CreateRuleRecurrencePrompt { get; set; }
        public IPrompt<BudgetNotValidPromptArgs> BudgetNotValidPrompt { get; set; }
        public IPrompt<SetRuleEndDatePromptArgs> SetRuleEndDatePrompt { get; set; }

        public ICommand DeleteWorkPlanCommand { get; }
        public ICommand SetRuleEndDateCommand { get; }
        public ICommand CreateRuleBasedOnRuleCommand { get; }

        public ICommand ShowCreateDeviationPeriodCommand { get { return showCreateDeviationPeriodCommand; } set { Set(ref showCreateDeviationPeriodCommand, value); } }
        public ICommand ShowDeviationViewCommand { get { return showDeviationViewCommand; } set { Set(ref showDeviationViewCommand, value); } }
        public ICommand ShowFindSubstituteViewCommand { get { return showFindSubstituteViewCommand; } set { Set(ref showFindSubstituteViewCommand, value); } }
        public ICommand ShowEditAbsenceViewCommand { get { return showEditAbsenceViewCommand; } set { Set(ref showEditAbsenceViewCommand, value); } }
        public ICommand ShowExtraJobsCommand { get { return showExtraJobsCommand; } set { Set(ref showExtraJobsCommand, value); } }
        public ICommand OpenOrderInNewWindow { get { return openOrderInNewWindow; } set { Set(ref openOrderInNewWindow, value); } }
        public ICommand OpenEmployeeInNewWindow { get { return openEmployeeInNewWindow; } set { Set(ref openEmployeeInNewWindow, value); } }

        /// <summary>
        /// Fetches the selected week again, dropping unsaved changes, and refreshes the tabs.
        /// </summary>
        public void Refresh()
        {
            Logger.DebugFormat("Fetching week of {Date} for group {GroupRef}", selection.ActiveSelection.Date, selection.ActiveSelection.GroupRef);
            IsFetching = true;
            // If the fetch throws, IsFetching is still reset in finally, the old rows stay, and
            // the tabs are not refreshed because the exception leaves before the loop.
            try
            {
                WeekDates = GetWeekDates();
                var rows = weekViewRowSource.GetWeekViewRows(selection.ActiveSelection.Date, selection.ForGroup()).ToList();
                // The snapshots are taken before the rows reach the grid, so every fetched row
                // starts out unchanged.
                fetchedRows = rows.ToDictionary(row => row, Snapshot);
                // A new collection is assigned through Set, which raises the change for
                // WeekViewRows so bindings pick up the new instance.
                WeekViewRows = new ObservableCollection<WeekViewRow>(rows);
            }
            finally
            {
                IsFetching = false;
            }

            foreach (var tab in DetailTabViewModels)
                tab.Refresh();
        }

        public bool HasChanges()
        {
            // Grid rows are checked first; the tabs are asked only when no row has changed.
            return WeekViewRows.Any(IsChanged) || DetailTabViewModels.Any(tab => tab.HasChanges());
        }

        /// <summary>
        /// Writes new and changed rows. Day amounts of rules are written when edited (as a rule or a
        /// deviation change), so here only deviation days of rules are written. A failed budget
        /// check is shown and, unless workplan.budget.allow_exceed is set, stops the save.
        /// </summary>
        public void Save()
        {
            // The changed rows are listed once up front, because the snapshots they are judged by
            // are renewed at the end.
            var changed = WeekViewRows.Where(IsChanged).ToList();
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                var savedPlans = new Dictionary<WeekViewRow, Data.EFModels.WorkPlan.WorkPlan>();
                var checkedRows = new List<WorkPlanRow>();
                var deviations = new List<WeekViewRow.WeekViewDay>();
                var insertedRows = new Dictionary<WeekViewRow.WeekViewDay, WorkPlanRow>();
                foreach (var row in changed)
                {
                    // WorkPlanRef 0 marks a row that is not yet stored.
                    var isNew = row.WorkPlanRef == 0;
                    var workPlan = isNew ? db.InsertWorkPlan((WorkPlanRegType)row.Type, row.Description) : db.GetWorkPlanByID(row.WorkPlanRef);
                    // This comparison runs before the row's values are copied in. When the order
                    // or employee differs (for a new plan, from whatever InsertWorkPlan set), the
                    // defaults are filled in again for the new group.
                    var groupChanged = workPlan.OrderRef != row.OrderRef || workPlan.EmployeeRef != row.EmployeeRef;
                    workPlan.Description = row.Description;
                    workPlan.OrderRef = row.OrderRef;
                    workPlan.EmployeeRef = row.EmployeeRef;
                    workPlan.HourActivityRef = row.HourActivityRef;
                    workPlan.Reference = row.Reference;
                    if (isNew)
                    {
                        // A new plan covers exactly the shown week, from WeekDates[0] to
                        // WeekDates[6].
                        workPlan.StartDate = WeekDates[0];
                        workPlan.EndDate = WeekDates[6];
                    }
                    if (groupChanged)
                        db.FillInDefaultValues(workPlan);
                    savedPlans[row] = workPlan;

                    // Day i of the row belongs to WeekDates[i].
                    for (int i = 0; i < 7; i++)
                    {
                        var day = row.Days[i];
                        var dbRow = day.RowId == 0 ? null : db.GetRow(day.RowId);
                        // A day without a stored row counts as amount 0. So a day left at 0 writes
                        // nothing, a day with no row edited to 4 goes on, and a stored 4 that
                        // still reads 4 is skipped.
                        if ((dbRow == null ? 0 : dbRow.Amount) == day.Amount)
                            continue;

                        // Rule days are never written from here; a changed rule day goes on only
                        // as a deviation.
                        if (row.Type == (int)WorkPlanRegType.Rule)
                        {
                            if (day.IsDeviation)
                            {
                                deviations.Add(day);
                                // A copy outside the context, so the check sees the new amount
                                // without the row being written here.
                                checkedRows.Add(new WorkPlanRow { Id = dbRow.Id, WorkPlan = workPlan, Date = dbRow.Date, Amount = day.Amount });
                            }
                            continue;
                        }

                        // For non-rule plans, a missing row is created for that date, with the
                        // from and to times both derived from the date.
                        if (dbRow == null)
                        {
                            dbRow = db.InsertRow(workPlan);
                            dbRow.Date = WeekDates[i];
                            dbRow.FromTime = dbRow.ToTime = WeekDates[i].ToSqlTime();
                            db.UniT.WorkPlanRows.Add(dbRow);
                            // Kept so the day can receive the row's id once db.Save has assigned
                            // it.
                            insertedRows[day] = dbRow;
                        }
                        dbRow.Amount = day.Amount;
                        // Every written row takes part in the budget check.
                        checkedRows.Add(dbRow);
                    }
                }

                // The check covers only the rows touched in this save, including the deviation
                // copies that are not written here.
                var budgetCheck = db.CheckBudget(checkedRows);
                if (!budgetCheck.IsValid)
                {
                    BudgetNotValidPrompt.Prompt(new BudgetNotValidPromptArgs(budgetCheck, strings.Get("workplan.main.messages.invalid_budget")));
                    if (!settings.GetBool("workplan.budget.allow_exceed"))
                        throw new WorkPlanBudgetNotValidException(budgetCheck);
                }

                db.Save();
                // The new rows' ids go to their days, so a later save changes those rows.
                foreach (var inserted in insertedRows)
                    inserted.Key.RowId = inserted.Value.Id;
                // Deviation amounts go through their own call after the main save, and each one is
                // logged as a user action.
                foreach (var day in deviations)
                {
                    db.SetDeviationRowAmount(day.RowId, day.Amount);
                    userActionLogger.UserAction(new EditDeviationUserAction(day.RowId));
                }

                // Stored rows get their plan id and a fresh snapshot, so they no longer count as
                // changed. A formerly new row is from now on updated rather than inserted.
                foreach (var saved in savedPlans)
                {
                    saved.Key.WorkPlanRef = saved.Value.Id;
                    saved.Key.IsNew = false;
                    fetchedRows[saved.Key] = Snapshot(saved.Key);
                }
            }

            // Tabs are saved after the grid, and only when the grid save did not throw.
            foreach (var tab in DetailTabViewModels.Where(tab => tab.HasChanges()))
                tab.Save();
        }

        private void DeleteWorkPlan(WeekViewRow row)
        {
            // A row that was never stored is simply dropped from the grid, with no prompt and no
            // database call.
            if (row.WorkPlanRef == 0)
            {
                WeekViewRows.Remove(row);
                return;
            }

            var args = new ConfirmDeleteWorkPlanPromptArgs(row);
            ConfirmDeleteWorkPlanPrompt.Prompt(args);
            // The user confirms the deletion first, and then must save or discard other edits,
            // because a refresh is requested afterwards.
            if (!args.ConfirmDeletion || !RequireSave())
                return;

            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                try
                {
                    db.DeleteWorkPlan(row.WorkPlanRef);
                }
                catch (WorkPlanLockedWorkPlanDeletionException ex)
                {
                    userNotifier.Notify(NotificationType.Error, ex.Message);
                    return;
                }
            }

            // Only rule and addition deletions are logged; plans of other types are deleted
            // without a log entry.
            if (row.Type == (int)WorkPlanRegType.Rule)
                userActionLogger.UserAction(new DeleteRuleUserAction(row.WorkPlanRef));
            else if (row.Type == (int)WorkPlanRegType.Addition)
                userActionLogger.UserAction(new DeleteAdditionUserAction(row.WorkPlanRef));
            refreshRequester.RequestRefresh();
        }

        private void SetRuleEndDate(WeekViewRow row)
        {
            if (!RequireSave())
                return;

            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                var args = new SetRuleEndDatePromptArgs
                {
                    WorkPlanId = row.WorkPlanRef,
                    StartDate = db.GetStartDate(row.WorkPlanRef),
                    EndDate = db.GetEndDate(row.WorkPlanRef)
                };
                // Kept before the prompt, which may overwrite EndDate, so the log gets both the
                // old and the new end.
                var previousEndDate = args.EndDate;
                SetRuleEndDatePrompt.Prompt(args);
                if (args.Cancel)
                    return;

                // Rows outside the new period are removed by the database; those now inside it
                // are generated and saved here.
                try
                {
                    db.SetWorkPlanStartEndDate(row.WorkPlanRef, args.StartDate, args.EndDate);
                }
                catch (WorkPlanInvalidEndDateException ex)
                {
                    userNotifier.Notify(NotificationType.Error, ex.Message);
                    return;
                }
                db.Save();
                userActionLogger.UserAction(new SetEndDateUserAction(row.WorkPlanRef, previousEndDate, args.EndDate));
            }

            refreshRequester.RequestRefresh();
        }

        /// <summary>
        /// A new rule plan with the same rules, amounts and times as the row's plan over a period
        /// the user chooses, starting by default the day after the plan ends and ending on the
        /// configured default end for that start.
        /// </summary>
        private void CreateRuleBasedOnRule(WeekViewRow row)
        {
            if (!RequireSave())
                return;

            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                var source = db.GetWorkPlanByID(row.WorkPlanRef);
                var sourceRules = source.Rules.ToList();
                // The prompt starts from the first rule's pattern, with the period moved to begin
                // the day after the source plan ends; a plan ending on a Sunday proposes the
                // following Monday.
                var args = new CreateRuleRecurrencePromptArgs { RecurrencePattern = db.CreateSimpleRecurrencePatternFromRecurrence(sourceRules.First()) };
                args.RecurrencePattern.DateStart = source.EndDate.AddDays(1);
                args.RecurrencePattern.DateEnd = endDateCalculationService.CalculateEndDate(args.RecurrencePattern.DateStart);
                CreateRuleRecurrencePrompt.Prompt(args);
                if (args.Cancel)
                    return;

                // From the prompt only the chosen start and end reach the new plan; every other
                // field comes from the source plan.
                var workPlan = db.InsertWorkPlan(WorkPlanRegType.Rule, source.Description);
                workPlan.StartDate = args.RecurrencePattern.DateStart;
                workPlan.EndDate = args.RecurrencePattern.DateEnd;
                workPlan.OrderRef = source.OrderRef;
                workPlan.EmployeeRef = source.EmployeeRef;
                workPlan.HourActivityRef = source.HourActivityRef;
                workPlan.Reference = source.Reference;
                db.FillInDefaultValues(workPlan);

                // Each rule is copied with its own pattern, amount and times, and its rows are
                // generated for the new plan.
                foreach (var sourceRule in sourceRules)
                {
                    var rule = db.CreateWorkPlanRule();
                    rule.WorkPlan = workPlan;
                    rule.Amount = sourceRule.Amount;
                    rule.FromTime = sourceRule.FromTime;
                    rule.ToTime = sourceRule.ToTime;
                    db.SetRulePattern(rule, db.CreateSimpleRecurrencePatternFromRecurrence(sourceRule));
                    db.GenerateRuleRows(rule);
                }

                // Checked over all generated rows. Unlike Save, this returns without throwing, so
                // an over-budget copy is dropped with no refresh.
                var budgetCheck = db.CheckBudget(workPlan.Rows);
                if (!budgetCheck.IsValid)
                {
                    BudgetNotValidPrompt.Prompt(new BudgetNotValidPromptArgs(budgetCheck, strings.Get("workplan.main.messages.invalid_budget")));
                    if (!settings.GetBool("workplan.budget.allow_exceed"))
                        return;
                }

                db.Save();
                userActionLogger.UserAction(new CreateRuleUserAction(workPlan.Id));
            }

            refreshRequester.RequestRefresh();
        }

        /// <summary>
        /// False when the user cancels or the save is refused (Save has shown why, and the edits
        /// stay); Save and Discard let the caller go on.
        /// </summary>
        private bool RequireSave()
        {
            // With nothing pending, the action goes on without a prompt.
            if (!HasChanges())
                return true;

            var args = new UnsavedChangesPromptArgs();
            UnsavedChangesPrompt.Prompt(args);
            if (args.Response == UnsavedChangesResponse.Save)
            {
                try
                {
                    Save();
                }
                catch (WorkPlanBudgetNotValidException)
                {
                    return false;
                }
            }
            // Discard continues without saving, and Cancel stops. Exceptions from Save other than
            // the budget one propagate to the caller.
            return args.Response != UnsavedChangesResponse.Cancel;
        }

        private WeekViewRow RowOf(object parameter)
        {
            return parameter as WeekViewRow ?? CurrentWeekRow;
        }

        private static bool IsSavedRule(WeekViewRow row)
        {
            return row != null && row.Type == (int)WorkPlanRegType.Rule && row.WorkPlanRef > 0;
        }

        private bool IsChanged(WeekViewRow row)
        {
            string fetched;
            // A row missing from fetchedRows counts as changed, as does a row whose snapshot
            // differs.
            return !fetchedRows.TryGetValue(row, out fetched) || fetched != Snapshot(row);
        }

        private static string Snapshot(WeekViewRow row)
        {
            // Example: description Cleaning, order 12, employee 5, activity 3, reference R1 and
            // day amounts 0,8,8,0,0,0,0 give "Cleaning|12|5|3|R1|0;8;8;0;0;0;0". Editing any of
            // these fields changes the string.
            return string.Join("|", row.Description, row.OrderRef, row.EmployeeRef, row.HourActivityRef, row.Reference,
                string.Join(";", row.Days.Select(day => day.Amount)));
        }

        private DateTime[] GetWeekDates()
        {
            // Seven consecutive days from WeekStart. Save uses index 0 and 6 as a new plan's
            // period, and index i as the date of day i.
            var monday = selection.WeekStart();
            return Enumerable.Range(0, 7).Select(i => monday.AddDays(i)).ToArray();
        }
    }
}
