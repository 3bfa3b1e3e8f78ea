/*
 * Code-behind for a WPF week grid of work-plan rows (an Xceed DataGridControl) and a detail tab
 * panel, driven by a WorkPlanViewModel that arrives through DataContext. When the DataContext
 * changes, the view gives the view model prompt delegates and commands; these open dialogs built
 * by injected factories and write the answers back into the prompt's args object. Grid layout is
 * stored and restored per group mode, and the detail panel height through the same settings
 * repository, with Loaded triggering the restore. Edits to rule days go straight to the database
 * over a connection opened for each edit: pending edits are settled first, the user chooses
 * between changing the whole rule or adding a deviation, increases are budget-checked, and a
 * refresh is requested. Two fields are shared between handlers: viewModel, which nearly every
 * handler dereferences, and insertedWeekRow, which carries a new row from the insertion row's
 * EditEnding to EditEnded.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dapper;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Common;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Common.Utils;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.UserActions;
using Fennotor.WorkPlan.DefaultValues;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Forms;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Prompts;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;
using MessageBox = System.Windows.MessageBox;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for WorkPlanView.xaml
    /// </summary>
    public partial class WorkPlanView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Category key under which every value this view reads from or writes to gsettings is
        /// stored.
        /// </summary>
        private const string GSCategory = "WorkPlanView";

        private static readonly ILog Logger = LogProvider.For<WorkPlanView>();
        /// <summary>
        /// Set only in UserControl_DataContextChanged. It is null until a WorkPlanViewModel
        /// arrives, and most handlers dereference it without a check.
        /// </summary>
        private WorkPlanViewModel viewModel;
        private readonly ISelection selection;
        private readonly IRefreshRequester refreshRequester;
        private readonly ISettingsRepository settings;
        private readonly IGSettingsRepository gsettings;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IErrorLogger errorLogger;
        private readonly IUserActionLogger userActionLogger;
        private readonly IViewFactory<IDeleteDeviationsAdditionsInPeriodView> deleteDeviationsAdditionsInPeriodViewFactory;
        private readonly IViewFactory<ICreateDeviationAbsenceRegistrationView> createDeviationAbsenceRegistrationViewFactory;
        private readonly IViewFactory<IInvoicePayrollView> invoicePayrollViewFactory;
        private readonly IViewFactory<ISubstituteCandidateView> substituteCandidateViewFactory;
        private readonly IViewFactory<IEditAbsenceView> editAbsenceViewFactory;
        private readonly IDetailTabItemSource detailTabItemSource;
        private readonly IRootViewManager rootViewManager;
        /// <summary>
        /// Created once in the constructor and used by ShowDeviationView for cleanup after its
        /// dialog. Cell edits do not use it; each edit opens its own instance.
        /// </summary>
        private readonly WorkPlanDB workPlanDb;
        private readonly IUniAccessInfo uniAccessInfo;
        private readonly IViewFactory<ISetRuleStartEndDateView> setRuleStartEndDateViewFactory;
        private readonly IViewFactory<ICreateRuleBasedOnRuleView> createRuleBasedOnRuleViewFactory;
        private readonly IStringProvider strings;
        private readonly IDefaultValueProvider defaultValueProvider;
        private readonly IFactory<RuleEditPrompt> ruleEditPromptFactory;
        /// <summary>
        /// Carries the row committed from the grid's insertion row from InsertionRow_OnEditEnding
        /// to InsertionRow_OnEditEnded, which makes it current and selected and then clears it.
        /// </summary>
        private WeekViewRow insertedWeekRow;

        /// <summary>
        /// Only stores the injected services and opens nothing except workPlanDb, which is created
        /// before InitializeComponent so it already exists when XAML-wired handlers can first run.
        /// </summary>
        public WorkPlanView(ISelection selection,
            IRefreshRequester refreshRequester,
            ISettingsRepository settings,
            IGSettingsRepository gsettings,
            IWorkPlanDbSource workPlanDbSource,
            IErrorLogger errorLogger,
            IUserActionLogger userActionLogger,
            IViewFactory<IDeleteDeviationsAdditionsInPeriodView> deleteDeviationsAdditionsInPeriodViewFactory,
            IViewFactory<ICreateDeviationAbsenceRegistrationView> createDeviationAbsenceRegistrationViewFactory,
            IViewFactory<IInvoicePayrollView> invoicePayrollViewFactory,
            IViewFactory<IEditAbsenceView> editAbsenceViewFactory,
            IViewFactory<ISetRuleStartEndDateView> setRuleStartEndDateViewFactory,
            IViewFactory<ICreateRuleBasedOnRuleView> createRuleBasedOnRuleViewFactory,
            IViewFactory<ISubstituteCandidateView> substituteCandidateViewFactory,
            IFactory<RuleEditPrompt> ruleEditPromptFactory,
            IDetailTabItemSource detailTabItemSource,
            IRootViewManager rootViewManager,
            IUniAccessInfo uniAccessInfo,
            IStringProvider strings,
            IDefaultValueProvider defaultValueProvider)
        {
            this.selection = selection;
            this.refreshRequester = refreshRequester;
            this.settings = settings;
            this.gsettings = gsettings;
            this.workPlanDbSource = workPlanDbSource;
            this.errorLogger = errorLogger;
            this.userActionLogger = userActionLogger;
            this.deleteDeviationsAdditionsInPeriodViewFactory = deleteDeviationsAdditionsInPeriodViewFactory;
            this.createDeviationAbsenceRegistrationViewFactory = createDeviationAbsenceRegistrationViewFactory;
            this.invoicePayrollViewFactory = invoicePayrollViewFactory;
            this.editAbsenceViewFactory = editAbsenceViewFactory;
            this.setRuleStartEndDateViewFactory = setRuleStartEndDateViewFactory;
            this.createRuleBasedOnRuleViewFactory = createRuleBasedOnRuleViewFactory;
            this.substituteCandidateViewFactory = substituteCandidateViewFactory;
            this.ruleEditPromptFactory = ruleEditPromptFactory;
            this.detailTabItemSource = detailTabItemSource;
            this.rootViewManager = rootViewManager;
            this.uniAccessInfo = uniAccessInfo;
            this.strings = strings;
            this.defaultValueProvider = defaultValueProvider;
            workPlanDb = workPlanDbSource.CreateWorkPlanDb();
            InitializeComponent();
        }

        /// <summary>
        /// Raised by OnUserError with the message and an optional exception; showing the error to
        /// the user is left to subscribers.
        /// </summary>
        public event EventHandler<UserErrorEventArgs> UserError;

        /// <summary>
        /// Stores the grid layout under the current group mode's key and the detail row height.
        /// LoadPreferences reads back these same keys.
        /// </summary>
        public void SavePreferences()
        {
            SaveGridSettings();
            // The height is stored as text produced by ToString in the current culture, and
            // LoadPreferences parses it back with double.TryParse.
            gsettings.Set(GSCategory, "DetailPanelRowHeight", DetailPanelRow.Height.Value.ToString());
        }

        private void LoadPreferences()
        {
            LoadGridSettings();

            double detailPanelRowHeight;
            // A missing key yields an empty string, TryParse fails, and the row keeps its XAML
            // height. A stored "250" becomes a 250-pixel row.
            if (double.TryParse(gsettings.GetDefault(GSCategory, "DetailPanelRowHeight", string.Empty), out detailPanelRowHeight))
            {
                DetailPanelRow.Height = new GridLength(detailPanelRowHeight, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Called from UserControl_Loaded, so preferences are read again every time the control is
        /// loaded, not just once.
        /// </summary>
        public void Activate()
        {
            LoadPreferences();
        }

        protected void OnUserError(string message, Exception exception = null)
        {
            // The error is logged before any handler runs, so it is recorded even when nobody
            // subscribes.
            Logger.Error("User error: " + message);
            // Copying the delegate to a local makes the null check and the invocation use the same
            // delegate.
            var handler = UserError;
            handler?.Invoke(this, new UserErrorEventArgs(message, exception));
        }

        /// <summary>
        /// Keeps only the hour, minute and second of dt on a fixed base date; the original date and
        /// the milliseconds are dropped. For example, 14:30:15.500 on any day becomes the base date
        /// at 14:30:15.
        /// </summary>
        protected DateTime SqlTime(DateTime dt)
        {
            return new DateTime(1899, 12, 30, dt.Hour, dt.Minute, dt.Second);
        }

        private void SaveGridSettings()
        {
            Logger.Debug("Saving grid settings.");
            // The key ends in selection.GroupMode, so order grouping and employee grouping keep
            // separate layouts and saving one never overwrites the other.
            gsettings.Set(GSCategory, "WeekGrid_Settings_" + selection.GroupMode,
                WeekGrid.GetUserSettings().ToXmlString());
        }

        private void LoadGridSettings()
        {
            Logger.Debug("Restoring grid settings.");
            // Nothing stored yet, or a null result from FromXmlString, leaves the grid's current
            // layout unchanged.
            var s = gsettings.Get(GSCategory, "WeekGrid_Settings_" + selection.GroupMode);
            if (s != null)
            {
                var settingsRepository = s.FromXmlString<SettingsRepository>();

                if (settingsRepository != null)
                {
                    WeekGrid.LoadUserSettings(settingsRepository);
                }
            }
        }

        public bool HasChanges()
        {
            // Throws NullReferenceException if no WorkPlanViewModel has been set as DataContext
            // yet.
            return viewModel.HasChanges();
        }

        /// <summary>
        /// Returns false when the user cancels or the save is refused (Save has shown why, and the
        /// edits stay). Save and Discard both let the caller go on, and Discard keeps the unsaved
        /// changes in the view model.
        /// </summary>
        private bool RequireSave()
        {
            Logger.Debug("RequireSave()");
            if (!viewModel.HasChanges())
            {
                return true;
            }

            // UnsavedChangesPrompt maps the message box answers Yes, No and Cancel to Save,
            // Discard and Cancel, and writes the choice into response.Response before the switch
            // reads it.
            var response = new UnsavedChangesPromptArgs();
            UnsavedChangesPrompt(response);
            switch (response.Response)
            {
                case UnsavedChangesResponse.Save:
                    try
                    {
                        viewModel.Save();
                    }
                    catch (WorkPlanBudgetNotValidException)
                    {
                        // Only a budget refusal is caught here. Any other exception from Save
                        // reaches the caller.
                        return false;
                    }
                    break;
                case UnsavedChangesResponse.Discard:
                    break;
                case UnsavedChangesResponse.Cancel:
                    return false;
            }

            return true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.Debug("WorkPlanView loaded.");
            Activate();
        }
        
        /// <summary>
        /// Runs for each new item the grid starts. It fills in a single-registration type, an empty
        /// description, the active selection's GroupRef on the field that matches the group mode,
        /// the default hour activity from settings, and a suggested reference.
        /// </summary>
        private void WeekViewRowsSource_InitializingNewItem(object sender, DataGridItemEventArgs e)
        {
            Logger.Debug("Initializing new week view row.");
            var newWeekRow = e.Item as WeekViewRow;
            newWeekRow.Type = (int)WorkPlanRegType.Single;
            newWeekRow.Description = string.Empty;

            // The GroupRef is copied onto a field only in Order or Employee group mode; in any
            // other mode neither field is set here.
            if (selection.GroupMode == GroupMode.Order)
            {
                newWeekRow.OrderRef = selection.ActiveSelection.GroupRef;
            }
            else if (selection.GroupMode == GroupMode.Employee)
            {
                newWeekRow.EmployeeRef = selection.ActiveSelection.GroupRef;
            }

            // TryTo<int> converts the setting text. What it yields for missing or non-numeric text
            // depends on that helper.
            newWeekRow.HourActivityRef = settings.Get("workplan.default_houractivity").TryTo<int>();

            // The reference is suggested last because ToFieldDictionary passes the row's values as
            // they are now. A null or non-string suggestion becomes an empty string.
            newWeekRow.Reference = defaultValueProvider.SuggestValue("Reference", newWeekRow.ToFieldDictionary()) as string ?? string.Empty;
            newWeekRow.IsNew = true;
        }
        
        private void WeekRowContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Records the row under the context menu as CurrentWeekRow. The Can and Show command
            // methods fall back to it when no row parameter is passed.
            var dataRow = sender as DataRow;
            viewModel.CurrentWeekRow = dataRow.DataContext as WeekViewRow;
        }

        /// <summary>
        /// Decides, before editing starts, whether a cell may be edited. Any exception during the
        /// check cancels the edit instead of letting it through.
        /// </summary>
        private void WeekViewCellEditBeginning(object sender, CancelRoutedEventArgs e)
        {
            var dataCell = sender as DataCell;
            try
            {
                var weekViewRow = dataCell.DataContext as WeekViewRow;
                var type = (WorkPlanRegType)weekViewRow.Type;

                int dayIndex;
                // Day columns are locked one day at a time by IsFinalized, and on a rule row on a
                // day the rule holds no row for (neither the rule nor a deviation can change it).
                // Other columns on a single row are locked as soon as any of its rows is finalized.
                if (DayColumnUtils.GetDayIndex(dataCell.FieldName, out dayIndex))
                {
                    var day = weekViewRow.Days[dayIndex];
                    if (day.IsFinalized || (type == WorkPlanRegType.Rule && day.RowId == 0))
                    {
                        e.Cancel = true;
                    }
                }
                else if (type == WorkPlanRegType.Single && weekViewRow.HasFinalizedRows)
                {
                    // For example, a single row with one finalized day blocks its non-day columns
                    // here, while its other day cells pass the day check above. For rule rows this
                    // method never blocks non-day columns.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // A row whose DataContext is not a WeekViewRow, or a day index outside Days, ends
                // here and the edit is refused.
                Logger.ErrorException("An error occurred.", ex);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Commits or rejects a finished cell edit. Day cells on rule rows are written to the
        /// database directly; non-day cells are only screened for finalized hours.
        /// </summary>
        private void WeekViewCellEditEnding(object sender, CancelRoutedEventArgs e)
        {
            Logger.Debug("Cell edit ending in week view.");
            var dataCell = sender as DataCell;
            // While the view model is fetching, every edit is reverted.
            if (viewModel.IsFetching)
            {
                dataCell.CancelEdit();
                return;
            }

            // A GroupRef of zero or below means no main value has been chosen; the user is told to
            // choose one first and the edit is reverted.
            if (selection.ActiveSelection.GroupRef <= 0)
            {
                MessageBox.Show("Vennligst velg hovedverdi først.", "Hovedverdi mangler");
                dataCell.CancelEdit();
                return;
            }

            //Må åpne en ny tilkobling for hver endring som bruker foretar seg siden vi har flere saveChanges og writes til DB som opptar den for lengre perioder.
            var uniT = workPlanDbSource.CreateWorkPlanDb();
            // A fresh connection is opened per edit because one change may run several SaveChanges
            // and writes that hold the connection for a long time; the shared workPlanDb is left
            // free for the rest of the view. It is released when the edit has been handled.
            uniT.Open();
            // The finally block disposes uniT on every path below, including the early returns and
            // the FormatException handler.
            try
            {
                var weekViewRow = dataCell.DataContext as WeekViewRow;
                var type = (WorkPlanRegType)weekViewRow.Type;

                int dayIndex;
                if (DayColumnUtils.GetDayIndex(dataCell.FieldName, out dayIndex))
                {
                    var day = weekViewRow.Days[dayIndex];
                    var originalAmount = day.Amount;

                    decimal newAmount;
                    // Content that is not a decimal cancels the ending event itself instead of
                    // calling CancelEdit, which is how the other rejections here are handled.
                    if (dataCell.Content is decimal)
                    {
                        newAmount = (decimal)dataCell.Content;

                        //Bruker kansellerte endringen
                        if (newAmount == originalAmount)
                        {
                            dataCell.CancelEdit();
                            return;
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Only rule days that are not yet deviations get the prompt and the direct
                    // writes. Single rows, deviation days and other types get nothing more from
                    // this handler.
                    if (type == WorkPlanRegType.Rule && !day.IsDeviation)
                    {
                        // Unsaved view-model edits are settled before the direct database write.
                        // If the user cancels or the save is refused, the cell is reverted and
                        // nothing is written.
                        if (!RequireSave())
                        {
                            dataCell.CancelEdit();
                            return;
                        }

                        // Yes changes the source rule, No creates a deviation for this row only,
                        // and Cancel reverts the cell. Any other dialog result falls through with
                        // nothing done.
                        var dialogResult = ruleEditPromptFactory.Create().ShowDialog();
                        switch (dialogResult)
                        {
                            case System.Windows.Forms.DialogResult.Yes:
                                //Endre kilderegel (for hele planen)
                                Logger.InfoFormat("Changing rule amount for row {RowId} from {OriginalAmount} to {NewAmount}.", day.RowId, originalAmount, newAmount);
                                // wpRow supplies WorkPlanRef for the user-action log entry written
                                // after a successful change.
                                var wpRow = uniT.GetRow(day.RowId);
                                var rule = uniT.GetSourceRule(day.RowId);
                                var difference = newAmount - originalAmount;
                                var order = wpRow.WorkPlan.OrderRef;
                                var houractivity = wpRow.WorkPlan.HourActivityRef;
                                var saveChanges = true;
                                // The budget is checked only when the amount rises. Going from 7.5
                                // to 8 gives a difference of 0.5 and triggers the check; going
                                // from 8 to 6 is written without one.
                                if (difference > 0)
                                {
                                    // Every row linked to the rule is loaded and given the new
                                    // amount in memory, so CheckBudget judges the plan as it would
                                    // look after the change.
                                    var rules = uniT.UniT.WorkPlanRuleLinks
                                        .Where(rl => rl.RuleRef == rule.Id)
                                        .Select(rl => rl.Row)
                                        .ToList();
                                    foreach (var wpr in rules)
                                    {
                                        wpr.Amount = newAmount;
                                    }

                                    var budgetCheck = uniT.CheckBudget(rules);
                                    if (!budgetCheck.IsValid)
                                    {
                                        MessageBox.Show(string.Format("Raden med beskrivelse '{0}' er ikke i tråd med budsjett!\n{1}",
                                            weekViewRow.Description, budgetCheck.Description));

                                        // When workplan.budget.allow_exceed is false, the warning
                                        // also blocks the save. When it is true, the user only
                                        // sees the warning.
                                        if (!settings.GetBool("workplan.budget.allow_exceed"))
                                        {
                                            saveChanges = false;
                                        }
                                    }
                                }

                                if (saveChanges)
                                {
                                    // The amount is written by rule id, while the logged action
                                    // carries the plan id.
                                    uniT.SetRuleAmount(rule.Id, newAmount);
                                    userActionLogger.UserAction(new EditRuleUserAction(wpRow.WorkPlanRef));
                                }

                                // A refresh is requested whether the change was saved or refused.
                                refreshRequester.RequestRefresh();
                                break;
                            // Same steps as the Yes branch, but the budget check and the write
                            // cover only this row, and the write goes through
                            // SetDeviationRowAmount by row id.
                            case System.Windows.Forms.DialogResult.No:
                                //Lag avvik for bare denne raden
                                Logger.InfoFormat("Creating deviation for row {RowId} from {OriginalAmount} to {NewAmount}.", day.RowId, originalAmount, newAmount);
                                var wpr1 = uniT.GetRow(day.RowId);
                                uniT.GetSourceRule(day.RowId);
                                var diff = newAmount - originalAmount;
                                var order1 = wpr1.WorkPlan.OrderRef;
                                var houractivity1 = wpr1.WorkPlan.HourActivityRef;
                                var save = true;
                                if (diff > 0)
                                {
                                    // The amount is set in memory first so that CheckBudget sees
                                    // the new value for this row.
                                    wpr1.Amount = newAmount;

                                    var budgetCheck = uniT.CheckBudget(new[] { wpr1 });
                                    if (!budgetCheck.IsValid)
                                    {
                                        MessageBox.Show(string.Format("Raden med beskrivelse '{0}' er ikke i tråd med budsjett!\n{1}",
                                            weekViewRow.Description, budgetCheck.Description));

                                        if (!settings.GetBool("workplan.budget.allow_exceed"))
                                        {
                                            save = false;
                                        }
                                    }
                                }

                                if (save)
                                {
                                    uniT.SetDeviationRowAmount(day.RowId, newAmount);
                                    // The deviation action is logged with the row id, not the plan
                                    // id.
                                    userActionLogger.UserAction(new CreateDeviationUserAction(wpr1.Id));
                                }

                                refreshRequester.RequestRefresh();
                                break;
                            case System.Windows.Forms.DialogResult.Cancel:
                                // Cancel only reverts the cell; no refresh is requested.
                                Logger.InfoFormat("Cancelling change to row {RowId} ({OriginalAmount} => {NewAmount}).", day.RowId, originalAmount, newAmount);
                                dataCell.CancelEdit();
                                break;
                        }
                    }
                }
                else
                {
                    switch (dataCell.FieldName)
                    {
                        case "EmployeeRef":
                        case "OrderRef":
                            // The query asks whether the plan has any finalized row, so a false
                            // value means at least one exists. In that case non-admins are refused
                            // outright, and admins must confirm a warning and continue only on
                            // Yes.
                            var noFinalizedRows = !uniT.UniT.WorkPlanRows
                                .Where(wpr => wpr.WorkPlanRef == weekViewRow.WorkPlanRef)
                                .Where(wpr => wpr.IsFinalized != 0)
                                .Any();
                            if (noFinalizedRows == false)
                            {
                                if (!uniAccessInfo.IsAdmin)
                                {
                                    MessageBox.Show("Verdien kan ikke endres. Endring av ansatt eller ordre kan ikke utføres på planer hvor det er timer overført til lønn.");
                                    dataCell.CancelEdit();
                                    return;
                                }
                                else if (MessageBox.Show("Det finnes overførte timer på denne planen. Endring av ansatt- eller ordrenr på plan-nivå har tilbakevirkende effekt, og vil føre til at disse verdiene ikke lenger vil stemme med de overførte timelinjene ved visning av tidligere data. Vil du likevel fortsette?",
                                    "Endring av planverdi",
                                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation) !=
                                    MessageBoxResult.Yes)
                                {
                                    dataCell.CancelEdit();
                                    return;
                                }
                            }

                            break;
                        case "HourActivityRef":
                            // Unlike employee and order, the hour activity cannot be changed by
                            // anyone, admins included, once any row of the plan is finalized.
                            var hoursHasBeenFinalized = uniT.UniT.WorkPlanRows
                            .Where(wpr => wpr.WorkPlanRef == weekViewRow.WorkPlanRef)
                            .Where(wpr => wpr.IsFinalized != 0)
                            .Any();
                            if (hoursHasBeenFinalized)
                            {
                                MessageBox.Show("Det finnes overførte timer på denne planen. Endring av timeart er ikke tillatt.",
                                    "Kan ikke endre timeart",
                                    MessageBoxButton.OK, MessageBoxImage.Hand);
                                dataCell.CancelEdit();
                                return;
                            }

                            // Other non-day columns pass without any database check.
                            break;
                    }
                }
            }
            catch (FormatException ex)
            {
                // A FormatException raised in the steps above is reported through UserError with
                // localized text, and the cell is reverted.
                OnUserError(strings.Get("workplan.workplan.messages.invalid_value"), ex);
                dataCell.CancelEdit();
            }
            finally
            {
                uniT.Dispose();
            }
        }
        
        /// <summary>
        /// Outside editing, Enter moves keyboard focus one element to the right. e.Handled is left
        /// false.
        /// </summary>
        private void WeekGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var dataGrid = sender as DataGridControl;

            if (dataGrid.IsBeingEdited)
            {
                return;
            }

            if (e.Key == Key.Return)
            {
                var currentElement = Keyboard.FocusedElement as UIElement;
                if (currentElement != null)
                {
                    currentElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                }
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not a WorkPlanViewModel sets the field to null and wires
            // nothing, and the old view model keeps the delegates it was given before.
            viewModel = e.NewValue as WorkPlanViewModel;
            if (viewModel != null)
            {
                // Detail tabs are rebuilt from the new view model's DetailTabViewModels each time
                // the context changes.
                tabDetails.ItemsSource = detailTabItemSource.CreateTabItems(viewModel.DetailTabViewModels);

                // Each prompt delegate calls one of the handlers below, which write the user's
                // answer, or a Cancel or confirmation flag, into the args object passed in.
                viewModel.UnsavedChangesPrompt = new DelegatePrompt<UnsavedChangesPromptArgs>(UnsavedChangesPrompt);
                viewModel.ConfirmDeleteWorkPlanPrompt = new DelegatePrompt<ConfirmDeleteWorkPlanPromptArgs>(
                    ConfirmDeleteWorkPlanPrompt);
                viewModel.CreateRuleRecurrencePrompt = new DelegatePrompt<CreateRuleRecurrencePromptArgs>(
                    CreateRuleRecurrencePrompt);
                viewModel.BudgetNotValidPrompt = new DelegatePrompt<BudgetNotValidPromptArgs>(BudgetNotValidPrompt);
                viewModel.SetRuleEndDatePrompt = new DelegatePrompt<SetRuleEndDatePromptArgs>(SetRuleEndDatePrompt);

                // Commands that have a Can predicate are disabled when no row is given or current,
                // for the wrong row type, and for rows whose WorkPlanRef is below 1. The
                // substitute command has no predicate.
                viewModel.ShowCreateDeviationPeriodCommand = new DelegateCommand(ShowCreateDeviationPeriod, CanShowCreateDeviationPeriod);
                viewModel.ShowDeviationViewCommand = new DelegateCommand(ShowDeviationView, CanShowDeviationView);
                viewModel.ShowFindSubstituteViewCommand = new DelegateCommand(ShowFindSubstituteView);
                viewModel.ShowEditAbsenceViewCommand = new DelegateCommand(ShowEditAbsenceView, CanShowEditAbsenceView);
                viewModel.ShowExtraJobsCommand = new DelegateCommand(ShowExtraJobs, CanShowExtraJobs);
                viewModel.OpenOrderInNewWindow = new DelegateCommand(OpenOrderInNewWindow, CanOpenOrderInNewWindow);
                viewModel.OpenEmployeeInNewWindow = new DelegateCommand(OpenEmployeeInNewWindow, CanOpenEmployeeInNewWindow);
            }
        }

        /// <summary>
        /// Opens the substitute-candidate view with no row or selection passed in.
        /// </summary>
        private void ShowFindSubstituteView(object o)
        {
            substituteCandidateViewFactory.CreateView().ShowView();
        }

        /// <summary>
        /// An explicit WeekViewRow parameter takes precedence over CurrentWeekRow. The command is
        /// enabled only for absence rows that belong to a saved plan.
        /// </summary>
        private bool CanShowEditAbsenceView(object o)
        {
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            if (row == null)
            {
                return false;
            }

            if (row.Type != (int)WorkPlanRegType.Absence)
            {
                return false;
            }

            if (row.WorkPlanRef < 1)
            {
                return false;
            }

            return true;
        }

        private void ShowEditAbsenceView(object o)
        {
            Logger.Debug("ShowEditAbsenceView()");
            // Uses CurrentWeekRow even when the command was given a parameter. The range runs from
            // WeekDates[0] to WeekDates[6], the first and seventh shown dates, for the row's
            // employee.
            var row = viewModel.CurrentWeekRow;
            var fromDate = viewModel.WeekDates[0];
            var toDate = viewModel.WeekDates[6];
            editAbsenceViewFactory.CreateView().ShowView(row.EmployeeRef, fromDate, toDate);
            // A refresh is requested after the dialog closes, whatever the user did in it.
            refreshRequester.RequestRefresh();
        }

        /// <summary>
        /// Enabled whenever a row is given or current; the row's type is not checked.
        /// </summary>
        private bool CanOpenOrderInNewWindow(object o)
        {
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            return row != null;
        }

        private void OpenOrderInNewWindow(object o)
        {
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            if (row == null)
            {
                return;
            }

            // Opens the plan grouped by the row's order reference through the root view manager.
            rootViewManager.OpenWorkPlan(GroupMode.Order, row.OrderRef);
        }

        private bool CanOpenEmployeeInNewWindow(object o)
        {
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            return row != null;
        }

        private void OpenEmployeeInNewWindow(object parameter)
        {
            var row = parameter as WeekViewRow ?? viewModel.CurrentWeekRow;
            if (row == null)
            {
                return;
            }

            // Same as OpenOrderInNewWindow, but groups by the row's employee reference.
            rootViewManager.OpenWorkPlan(GroupMode.Employee, row.EmployeeRef);
        }

        /// <summary>
        /// Enabled only for rule rows that belong to a saved plan, the same test
        /// CanShowCreateDeviationPeriod applies.
        /// </summary>
        private bool CanShowDeviationView(object o)
        {
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            if (row == null)
            {
                return false;
            }

            if (row.Type != (int)WorkPlanRegType.Rule)
            {
                return false;
            }

            if (row.WorkPlanRef < 1)
            {
                return false;
            }

            return true;
        }

        private void ShowDeviationView(object o)
        {
            Logger.Debug("ShowDeviationView()");
            var row = viewModel.CurrentWeekRow;
            var employeeRef = row.EmployeeRef;
            var fromDate = viewModel.WeekDates[0];
            var toDate = viewModel.WeekDates[6];
            // Opens the dialog for the row's plan over the first to seventh shown week dates for
            // the row's employee.
            deleteDeviationsAdditionsInPeriodViewFactory.CreateView().ShowView(row.WorkPlanRef, fromDate, toDate, employeeRef);
            // After the dialog, absence-row cleanup runs on the shared workPlanDb, and then a
            // refresh follows.
            workPlanDb.CleanupAbsenceRows();
            refreshRequester.RequestRefresh();
        }

        /// <summary>
        /// Enabled only for single rows that belong to a saved plan.
        /// </summary>
        private bool CanShowExtraJobs(object o)
        {
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            if (row == null)
            {
                return false;
            }

            if (row.Type != (int)WorkPlanRegType.Single)
            {
                return false;
            }

            if (row.WorkPlanRef < 1)
            {
                return false;
            }

            return true;
        }

        private void ShowExtraJobs(object o)
        {
            Logger.Debug("ShowExtraJobs()");
            // The row's type is checked again here because Execute can be called without going
            // through CanShowExtraJobs.
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            if (row.Type != (int)WorkPlanRegType.Single)
            {
                return;
            }

            var position = WeekGrid.PointToScreen(new Point(0, 0));

            if (row.WorkPlanRef == 0)
            {
                return;
            }
            var invoicePayrollView = invoicePayrollViewFactory.CreateView();
            // The window is aligned with the grid's top-right corner. A grid at screen x 100 with
            // width 800 and a window 300 wide gives Left = 600.
            invoicePayrollView.Left = position.X + WeekGrid.ActualWidth - invoicePayrollView.Width;
            invoicePayrollView.Top = position.Y;
            invoicePayrollView.ShowView(row.WorkPlanRef);
        }

        private bool CanShowCreateDeviationPeriod(object o)
        {
            var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
            if (row == null)
            {
                return false;
            }

            if (row.Type != (int)WorkPlanRegType.Rule)
            {
                return false;
            }

            if (row.WorkPlanRef < 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pending edits are settled first. A refresh follows only when the dialog returns true.
        /// SQL errors are reported through UserError, and budget refusals are shown with the
        /// check's description.
        /// </summary>
        private void ShowCreateDeviationPeriod(object o)
        {
            Logger.Debug("ShowCreateDeviationPeriod()");
            if (!RequireSave())
            {
                return;
            }

            try
            {
                var row = o as WeekViewRow ?? viewModel.CurrentWeekRow;
                var employeeRef = row.EmployeeRef;
                var fromDate = viewModel.WeekDates[0];
                var toDate = viewModel.WeekDates[6];
                if (createDeviationAbsenceRegistrationViewFactory.CreateView().ShowView(employeeRef, fromDate, toDate))
                {
                    refreshRequester.RequestRefresh();
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                OnUserError(ex.Message, ex);
            }
            catch (WorkPlanBudgetNotValidException ex)
            {
                MessageBox.Show(strings.Get("workplan.workplan.messages.invalid_budget_create_deviation_period") + "\n" + ex.Result.Description);
            }
        }

        /// <summary>
        /// Pre-fills the dialog with the dates from the args. On confirm, the chosen dates are
        /// copied back; otherwise Cancel is set and the dates in the args stay as they were.
        /// </summary>
        private void SetRuleEndDatePrompt(SetRuleEndDatePromptArgs setRuleEndDatePromptArgs)
        {
            var setRuleStartEndDateView = setRuleStartEndDateViewFactory.CreateView();
            setRuleStartEndDateView.NewStartDate = setRuleEndDatePromptArgs.StartDate;
            setRuleStartEndDateView.NewEndDate = setRuleEndDatePromptArgs.EndDate;
            if (setRuleStartEndDateView.ShowView(setRuleEndDatePromptArgs.WorkPlanId))
            {
                setRuleEndDatePromptArgs.StartDate = setRuleStartEndDateView.NewStartDate;
                setRuleEndDatePromptArgs.EndDate = setRuleStartEndDateView.NewEndDate;
            }
            else
            {
                setRuleEndDatePromptArgs.Cancel = true;
            }
        }

        /// <summary>
        /// Shows the text and the budget check description on separate lines; nothing is written
        /// back to the args.
        /// </summary>
        private void BudgetNotValidPrompt(BudgetNotValidPromptArgs budgetNotValidPromptArgs)
        {
            var text = budgetNotValidPromptArgs.Text;
            var result = budgetNotValidPromptArgs.BudgetCheckResult;
            MessageBox.Show(string.Format("{0}\n{1}", text, result.Description));
        }

        /// <summary>
        /// Passes the current recurrence pattern in and returns the edited one only when the dialog
        /// is confirmed; otherwise it sets Cancel.
        /// </summary>
        private void CreateRuleRecurrencePrompt(CreateRuleRecurrencePromptArgs createRuleRecurrencePromptArgs)
        {
            Logger.Debug("CreateRuleRecurrencePrompt()");
            var createRuleBasedOnRuleView = createRuleBasedOnRuleViewFactory.CreateView();
            createRuleBasedOnRuleView.RecurrencePattern = createRuleRecurrencePromptArgs.RecurrencePattern;
            if (!createRuleBasedOnRuleView.ShowView())
            {
                createRuleRecurrencePromptArgs.Cancel = true;
            }
            else
            {
                createRuleRecurrencePromptArgs.RecurrencePattern = createRuleBasedOnRuleView.RecurrencePattern;
            }
        }

        private void UnsavedChangesPrompt(UnsavedChangesPromptArgs unsavedChangesPromptArgs)
        {
            Logger.Debug("UnsavedChangesPrompt()");
            // Yes is the default button. A message box with YesNoCancel returns Cancel when closed
            // without a choice, which maps to UnsavedChangesResponse.Cancel.
            switch (MessageBox.Show(strings.Get("workplan.workplan.messages.prompt_unsaved_changes"),
                strings.Get("workplan.workplan.messages.caption_unsaved_changes"), MessageBoxButton.YesNoCancel, MessageBoxImage.Warning,
                MessageBoxResult.Yes))
            {
                case MessageBoxResult.Yes:
                    unsavedChangesPromptArgs.Response = UnsavedChangesResponse.Save;
                    break;
                case MessageBoxResult.No:
                    unsavedChangesPromptArgs.Response = UnsavedChangesResponse.Discard;
                    break;
                case MessageBoxResult.Cancel:
                    unsavedChangesPromptArgs.Response = UnsavedChangesResponse.Cancel;
                    break;
            }
        }

        private void ConfirmDeleteWorkPlanPrompt(ConfirmDeleteWorkPlanPromptArgs confirmDeleteWorkPlanPromptArgs)
        {
            Logger.Debug("ConfirmDeleteWorkPlanPrompt()");
            // Addition and Single rows get their own confirmation text. Every other type,
            // including Rule and Absence, gets the rule text.
            var type = (WorkPlanRegType)confirmDeleteWorkPlanPromptArgs.WeekViewRow.Type;

            string promt;
            switch (type)
            {
                case WorkPlanRegType.Addition:
                    promt = strings.Get("workplan.workplan.messages.confirm_delete_addition");
                    break;
                case WorkPlanRegType.Single:
                    promt = strings.Get("workplan.workplan.messages.confirm_delete_single");
                    break;
                default:
                    promt = strings.Get("workplan.workplan.messages.confirm_delete_rule");
                    break;
            }

            if (MessageBox.Show(promt, 
                strings.Get("workplan.workplan.messages.caption_confirm_delete"), MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                MessageBoxResult.Yes)
            {
                return;
            }

            // ConfirmDeletion is set only on Yes; any other answer leaves it as the caller set it.
            confirmDeleteWorkPlanPromptArgs.ConfirmDeletion = true;
        }

        private void InsertionRow_OnEditEnding(object sender, CancelRoutedEventArgs e)
        {
            var insertionRow = sender as InsertionRow;
            // Captured while the insertion row still holds the new item, so OnEditEnded can select
            // it even after the grid has taken the item into the collection.
            insertedWeekRow = insertionRow.DataContext as WeekViewRow;
        }

        private void InsertionRow_OnEditEnded(object sender, RoutedEventArgs routedEventArgs)
        {
            var itemToSelect = insertedWeekRow;
            WeekGrid.CurrentItem = itemToSelect;
            WeekGrid.SelectedItem = itemToSelect;
            // Cleared so that a later EditEnded cannot reselect a stale row.
            insertedWeekRow = null;
        }
    }
}
