/*
 * Runs a modal two-step wizard over one employee's work plans of the Rule type within a date
 * period. Fetching builds one selectable grid row per matching work plan. The deviation step
 * writes each row's Amount onto the plan's eligible rows in the period and can add a row for a
 * substitute employee, recording the changed row ids on each view row. The absence step turns
 * those ids into absence rows. The Step field gates which command is enabled, and Reset returns
 * the wizard to its first step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.Common.Utils.WPF;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.UserActions;
using Fennotor.WorkPlan.GridUtils;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.Security;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Exceptions;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public partial class CreateDeviationAbsenceRegistrationView : Window, ICreateDeviationAbsenceRegistrationView, INotifyPropertyChanged
    {
        private static readonly ILog Logger = LogProvider.For<CreateDeviationAbsenceRegistrationView>();
        
        /// <summary>
        /// Settings category under which the default activity refs are read in the constructor and
        /// written back in Window_Closed.
        /// </summary>
        private const string GSCategory = "WorkPlan_CreateDeviationAbsenceWizard";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the calling property, using the name that CallerMemberName
        /// supplies; every setter in this file calls it only when the value actually changes.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set by ShowView. A value of zero makes CreateRuleList produce an empty collection, and
        /// CreateAbsenceRows passes this value, not the substitute, as the employee of each absence
        /// row.
        /// </summary>
        public int Employee
        {
            get { return _employee; }
            set
            {
                if (_employee == value) return;
                _employee = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Together with ToDate this is the selection period: CreateRuleList rejects it when
        /// FromDate is after ToDate and copies both into every row, and CreateDeviations asks for
        /// confirmation when a row's own period reaches outside it.
        /// </summary>
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate == value) return;
                _fromDate = value;
                OnPropertyChanged();
            }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                if (_toDate == value) return;
                _toDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Default substitute employee; copied into new rows by CreateRuleList and, only when
        /// nonzero, into all rows by SetAdditionColumnsValues.
        /// </summary>
        public int ToEmployee
        {
            get { return _toEmployee; }
            set
            {
                if (_toEmployee == value) return;
                _toEmployee = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loaded from settings in the constructor and saved on close. Zero makes CreateRuleList
        /// give each row its own work plan's HourActivityRef instead.
        /// </summary>
        public int ToHourActivityRef
        {
            get { return _toHourActivityRef; }
            set
            {
                if (_toHourActivityRef == value) return;
                _toHourActivityRef = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loaded and saved like ToHourActivityRef, and copied unchanged into every row by
        /// SetAbsenceColumnsValues.
        /// </summary>
        public int AbsenceHourActivityRef
        {
            get { return _absenceHourActivityRef; }
            set
            {
                if (_absenceHourActivityRef == value) return;
                _absenceHourActivityRef = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Not persisted; zero makes SetAbsenceColumnsValues fall back to each row's own OrderRef.
        /// </summary>
        public int AbsenceOrderRef
        {
            get { return _absenceOrderRef; }
            set
            {
                if (_absenceOrderRef == value) return;
                _absenceOrderRef = value;
                OnPropertyChanged();
            }
        }

        // View rows
        private class CreateDeviationAbsenceViewRow : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing fields of one grid row, which stands for one work plan of the Rule type;
            /// only rows with IsSelected set are processed by the two steps.
            /// </summary>
            private bool _isSelected;
            private DateTime _fromDate;
            private DateTime _toDate;
            private string _description;
            private decimal _amount;
            private int _orderRef;
            private int _hourActivityRef;
            private int _toOrderRef;
            private int _toEmployee;
            private int _toHourActivityRef;
            private string _comment;
            private int _workPlanRef;
            private int _absenceHourActivityRef;
            private int _absenceOrderRef;
            /// <summary>
            /// Filled by CreateDeviations with the ids of rows whose amount was changed;
            /// CreateAbsenceRows creates one absence row per id.
            /// </summary>
            private List<int> _createdDeviationRowIds;

            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #region Properties
            /// <summary>
            /// New rows start selected; SelectAll_Click and DeselectAll_Click toggle every row, and
            /// CreateDeviationList drops the unselected ones.
            /// </summary>
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    if (_isSelected == value) return;
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }

            public DateTime FromDate
            {
                get { return _fromDate; }
                set
                {
                    if (_fromDate == value) return;
                    _fromDate = value;
                    OnPropertyChanged();
                }
            }

            public DateTime ToDate
            {
                get { return _toDate; }
                set
                {
                    if (_toDate == value) return;
                    _toDate = value;
                    OnPropertyChanged();
                }
            }

            public string Description
            {
                get { return _description; }
                set
                {
                    if (_description == value) return;
                    _description = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// New rows start at 0, so by default the deviation step sets each eligible row in the
            /// period to 0 unless the user edits this value.
            /// </summary>
            public decimal Amount
            {
                get { return _amount; }
                set
                {
                    if (_amount == value) return;
                    _amount = value;
                    OnPropertyChanged();
                }
            }

            public int OrderRef
            {
                get { return _orderRef; }
                set
                {
                    if (_orderRef == value) return;
                    _orderRef = value;
                    OnPropertyChanged();
                }
            }

            public int HourActivityRef
            {
                get { return _hourActivityRef; }
                set
                {
                    if (_hourActivityRef == value) return;
                    _hourActivityRef = value;
                    OnPropertyChanged();
                }
            }

            public int ToOrderRef
            {
                get { return _toOrderRef; }
                set
                {
                    if (_toOrderRef == value) return;
                    _toOrderRef = value;
                    OnPropertyChanged();
                }
            }

            public int ToEmployee
            {
                get { return _toEmployee; }
                set
                {
                    if (_toEmployee == value) return;
                    _toEmployee = value;
                    OnPropertyChanged();
                }
            }

            public int ToHourActivityRef
            {
                get { return _toHourActivityRef; }
                set
                {
                    if (_toHourActivityRef == value) return;
                    _toHourActivityRef = value;
                    OnPropertyChanged();
                }
            }

            public string Comment
            {
                get { return _comment; }
                set
                {
                    if (_comment == value) return;
                    _comment = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Id of the work plan this row was built from, used in CreateDeviations to restrict
            /// the fetched rows to that plan.
            /// </summary>
            public int WorkPlanRef
            {
                get { return _workPlanRef; }
                set
                {
                    if (_workPlanRef == value) return;
                    _workPlanRef = value;
                    OnPropertyChanged();
                }
            }

            public int AbsenceHourActivityRef
            {
                get { return _absenceHourActivityRef; }
                set
                {
                    if (_absenceHourActivityRef == value) return;
                    _absenceHourActivityRef = value;
                    OnPropertyChanged();
                }
            }

            public int AbsenceOrderRef
            {
                get { return _absenceOrderRef; }
                set
                {
                    if (_absenceOrderRef == value) return;
                    _absenceOrderRef = value;
                    OnPropertyChanged();
                }
            }

            public List<int> CreatedDeviationRowIds
            {
                get { return _createdDeviationRowIds; }
                set
                {
                    // Equals on two lists compares references, so assigning a new list always
                    // raises the change even when its contents match.
                    if (Equals(_createdDeviationRowIds, value)) return;
                    _createdDeviationRowIds = value;
                    OnPropertyChanged();
                }
            }
            #endregion
        }
         
        private int _employee;
        private DateTime _fromDate;
        private DateTime _toDate;
        private int _toEmployee;
        private int _toHourActivityRef;
        private int _absenceHourActivityRef;
        private int  _absenceOrderRef;

        /// <summary>
        /// Null after Reset; CreateRuleList and CreateDeviationList replace the whole collection
        /// rather than editing it, and reassign the grid's ItemsSource to the new one.
        /// </summary>
        private ObservableCollection<CreateDeviationAbsenceViewRow> _viewRows;
		/// <summary>
		/// Set once any amount is changed and never cleared by Reset, so it stays true across
		/// refetches; ExitButton_Click turns it into the dialog result.
		/// </summary>
		private bool _deviationsCreated;

        /// <summary>
        /// Wizard stage: 0 allows fetching and the deviation step, 1 allows only the absence step;
        /// CreateDeviationList sets 1 and Reset sets 0.
        /// </summary>
        private int Step;

        /// <summary>
        /// ReadOnly flag of each grid column as defined at startup, so Reset can undo the locking
        /// done by CreateDeviationList.
        /// </summary>
        private readonly Dictionary<ColumnBase, bool> _originalColumnReadOnly;

        private readonly ISettingsRepository _settings;
        private readonly IConnectionFactory _connectionFactory;
        private readonly IGSettingsRepository _gsettings;
        private readonly IWorkPlanDbSource _workPlanDbSource;
        private readonly IErrorLogger _errorLogger;
        private readonly IUserActionLogger _userActionLogger;
        private readonly IAccessProvider _accessProvider;
        private readonly IStringProvider _strings;

        public CreateDeviationAbsenceRegistrationView(IGSettingsRepository gsettings, IConnectionFactory connectionFactory,
            IWorkPlanDbSource workPlanDbSource, ISettingsRepository settings, IErrorLogger errorLogger, IUserActionLogger userActionLogger,
            IAccessProvider accessProvider, IStringProvider strings)
        {
            _settings = settings;
            _gsettings = gsettings;
            _connectionFactory = connectionFactory;
            _workPlanDbSource = workPlanDbSource;
            _errorLogger = errorLogger;
            _userActionLogger = userActionLogger;
            _accessProvider = accessProvider;
            _strings = strings;

            // Constructor order matters: DataContext is set before InitializeComponent so bindings
            // resolve against this window, and the grid columns only exist after
            // InitializeComponent, so the read-only snapshot is taken last.
            Step = 0;

            // Stored values come back as strings and are converted to int, with "0" as the
            // fallback when nothing is stored.
            ToHourActivityRef = _gsettings.GetDefault(GSCategory, "ToHourActivityRef", "0").To<int>();
            AbsenceHourActivityRef = _gsettings.GetDefault(GSCategory, "AbsenceHourActivityRef", "0").To<int>();
            DataContext = this;
            
            InitializeComponent();

            _originalColumnReadOnly = new Dictionary<ColumnBase, bool>();

            foreach (var c in RulesGrid.Columns)
            {
                _originalColumnReadOnly[c] = c.ReadOnly;
            }
        }

        /// <summary>
        /// Returns to step 0, empties the grid and restores each column's original ReadOnly flag;
        /// the dictionary holds every column present at construction.
        /// </summary>
        private void Reset()
        {
            Step = 0;
            _viewRows = null;
            RulesGrid.ItemsSource = null;

            foreach (var c in RulesGrid.Columns)
            {
                c.ReadOnly = _originalColumnReadOnly[c];
            }
        }

        /// <summary>
        /// Restores the stored window placement when one was saved, since the null-conditional
        /// skips a null result, and then starts the wizard from a clean state.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var p = SerializeUtils.FromXmlString<WindowPreferences>(_gsettings.Get("WorkPlan_Main", "WindowPreferences_CreateDeviationWizard"));
            p?.Apply(this);

            Reset();
        }

        /// <summary>
        /// Sets the period and employee before showing the window modally. The result is the
        /// DialogResult that ExitButton_Click sets from _deviationsCreated, with null treated as
        /// false.
        /// </summary>
        public bool ShowView(int employeeRef, DateTime fromDate, DateTime toDate)
        {
            Logger.Debug($"Loading {nameof(CreateDeviationAbsenceRegistrationView)}.");
            FromDate = fromDate;
            ToDate = toDate;
            Employee = employeeRef;

            return ShowDialog() ?? false;
        }

        #region Methods

        /// <summary>
        /// Discards any previous rows and column locking before building the rule list again.
        /// </summary>
        private void FetchData()
        {
            Logger.Info("Fetching data.");
            Reset();
            CreateRuleList();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (_viewRows == null) return;
            foreach (var r in _viewRows)
            {
                r.IsSelected = true;
            }
        }

        private void DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            if (_viewRows == null) return;
            foreach (var r in _viewRows)
            {
                r.IsSelected = false;
            }
        }

        /// <summary>
        /// Clearing the selected and current item moves the grid off the edited row, so pending
        /// cell values reach the row objects before they are read.
        /// </summary>
        private void ForceUpdateSource()
        {
            // to force update of any bound properties
            RulesGrid.SelectedItem = null;
            RulesGrid.CurrentItem = null;
        }

        /// <summary>
        /// Ends any grid edit and requires at least one checked row and, if needed, the user's
        /// consent to dates outside the period. It checks substitute references against the
        /// database, then updates amounts and creates additions, and finally moves the wizard to
        /// step 1 through CreateDeviationList.
        /// </summary>
        private void CreateDeviations()
        {
            Logger.Info("Creating deviations.");
            if (!GridUtil.EnsureEndEdit())
            {
                Logger.Info("Couldn't force grid out of edit mode.");
                return;
            }

            ForceUpdateSource();

            // Materialized once so the same selection is used by both the validation loop and the
            // write loop.
            var checkedRows = GetCheckedRows().ToList();
            var validationErrors = new List<string>();

            if (checkedRows.Count == 0)
            {
                MessageBox.Show(_strings.Get("workplan.create_deviation_period.messages.no_rows_checked"));
                return;
            }

            // Example: period 1–31 March and a row starting on 25 February prompts the user; any
            // answer other than Yes returns before anything is validated or written.
            if (checkedRows.Any(row => row.FromDate < FromDate || row.ToDate > ToDate)
                && MessageBox.Show(_strings.Get("workplan.create_deviation_period.messages.date_periods_outside_selection_prompt"), _strings.Get("workplan.create_deviation_period.messages.captions.question"),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            using (var con = _connectionFactory.OpenConnection())
            {
                foreach (var row in checkedRows)
                {
                    // Zero means no substitute and skips the check. The existence query yields 1
                    // or no row, so a null scalar means the number was not found. Errors from all
                    // rows are gathered before anything is written.
                    if (row.ToEmployee != 0 &&
                        con.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM c..tl_Employee WHERE EmployeeNumber = @0);",
                            row.ToEmployee) == null)
                    {
                        validationErrors.Add(string.Format(_strings.Get("workplan.create_deviation_period.messages.substitute_employee_does_not_exist"), row.ToEmployee));
                    }
                    if (row.ToHourActivityRef != 0 &&
                        con.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM t..Activities WHERE ActivityID = @0);",
                            row.ToHourActivityRef) == null)
                    {
                        validationErrors.Add(string.Format(_strings.Get("workplan.create_deviation_period.messages.substitute_houractivity_does_not_exist"), row.ToHourActivityRef));
                    }
                }
            }

            if (validationErrors.Count > 0)
            {
                // Thrown before any database write; CreateDeviationsCommand_Executed shows the
                // joined messages, one per line.
                throw new InvalidFieldException(string.Join(Environment.NewLine, validationErrors));
            }

            try
            {
                // A single database object serves every row; Open is called again for each row and
                // again before creating an addition.
                var db = _workPlanDbSource.CreateWorkPlanDb();

                foreach (var row in checkedRows)
                {
                    var createdDeviationRowIds = new List<int>();
                    db.Open();

                    // GetRows selects the plan's rows in the row's period with the predicate; the
                    // in-memory Where then applies the WorkPlanRef filter once more to the listed
                    // result.
                    foreach (var wpr in db.GetRows(row.FromDate, row.ToDate,
                            x => x.WorkPlanRef == row.WorkPlanRef &&
                                 x.WorkPlan.Type == (byte) Data.WorkPlanRegType.Rule).ToList()
                        .Where(x => x.WorkPlanRef == row.WorkPlanRef))
                    {
                        // Only rows that are not finalized, of the Rule type, not Transactioned,
                        // and whose amount differs are changed. Example: row Amount 0 and a plan
                        // row of 7.5 changes it to 0, while a plan row already at 0 is skipped and
                        // records no id.
                        if (wpr.IsFinalized == 0 &&
                            wpr.WorkPlan.Type == (byte) Data.WorkPlanRegType.Rule &&
                            wpr.Status != (byte) WorkPlanStatus.Transactioned &&
                            wpr.Amount != row.Amount)
                        {
                            // Assigned before CheckBudget so the check sees the new amount.
                            wpr.Amount = row.Amount;

                            var budgetCheck = db.CheckBudget(new[] {wpr});

                            if (!budgetCheck.IsValid)
                            {
                                MessageBox.Show(string.Format(_strings.Get("workplan.create_deviation_period.messages.budget_exceeded"), budgetCheck.Description));

                                // The allow_exceed setting is read as a short defaulting to 0.
                                // With 0 the exception ends the whole loop after the message,
                                // CreateDeviationList is not reached and Step stays 0; any other
                                // value continues with the new amount.
                                if (_settings.Get("workplan.budget.allow_exceed").TryTo((short) 0) == 0)
                                {
                                    throw new WorkPlanBudgetNotValidException(budgetCheck);
                                }
                            }

                            var id = wpr.Id;

                            db.SetDeviationRowAmount(id, row.Amount);

                            _userActionLogger.UserAction(new CreateDeviationUserAction(id));

                            // Only ids collected here are used later by the absence step.
                            createdDeviationRowIds.Add(id);

                            _deviationsCreated = true;

                            // A positive substitute number adds a row for that employee based on
                            // the changed row. CreateAddition can return null, in which case
                            // nothing more happens for this row.
                            if (row.ToEmployee > 0)
                            {
                                db.Open();
                                var newAdditionWpr = db.CreateAddition(id, row.ToEmployee);

                                if (newAdditionWpr != null)
                                {
                                    // Zero keeps whatever activity CreateAddition gave the new
                                    // row.
                                    if (row.ToHourActivityRef != 0)
                                    {
                                        newAdditionWpr.WorkPlan.HourActivityRef = row.ToHourActivityRef;
                                    }

                                    newAdditionWpr.Description = row.Description;
                                    budgetCheck = db.CheckBudget(new[] {newAdditionWpr});

                                    if (!budgetCheck.IsValid)
                                    {
                                        MessageBox.Show(string.Format(_strings.Get("workplan.create_deviation_period.messages.budget_exceeded"), budgetCheck.Description));

                                        if (_settings.Get("workplan.budget.allow_exceed").TryTo((short) 0) == 0)
                                        {
                                            throw new WorkPlanBudgetNotValidException(budgetCheck);
                                        }
                                    }

                                    // Reached only after the budget check passed, or when
                                    // exceeding it is allowed.
                                    db.Save();

                                    _userActionLogger.UserAction(new CreateAdditionUserAction(newAdditionWpr.WorkPlan.Id));
                                }
                            }
                        }
                    }

                    // Assigned even when empty, so a row with no eligible plan rows gets no
                    // absence rows later.
                    row.CreatedDeviationRowIds = createdDeviationRowIds;
                }
            }
            catch (WorkPlanBudgetNotValidException)
            {
                throw;
            }

            // Moves to step 1, keeping only the processed rows.
            CreateDeviationList();
        }

        /// <summary>
        /// Returns false only when the grid cannot leave edit mode; invalid references are thrown
        /// as InvalidFieldException, and true means every absence row was created.
        /// </summary>
        private bool CreateAbsenceRows()
        {
            Logger.Info("Creating absence.");
            if (!GridUtil.EnsureEndEdit())
            {
                Logger.Info("Couldn't force grid out of edit mode.");
                return false;
            }

            ForceUpdateSource();

            // Left as a lazy query and enumerated twice below, each time reading the rows' current
            // IsSelected.
            var checkedRows = GetCheckedRows();

            var validationErrors = new List<string>();

            using (var con = _connectionFactory.OpenConnection())
            {
                foreach (var row in checkedRows)
                {
                    // Write access is required on each row's absence order; like the checks below,
                    // a failure is collected so all problems are reported together.
                    if (!_accessProvider.GetOrderAccess(row.AbsenceOrderRef).CanWrite)
                    {
                        validationErrors.Add(string.Format(_strings.Get("workplan.create_deviation_period.messages.absence_order_no_access"), row.AbsenceOrderRef));
                    }

                    // Unlike the deviation step, no value is skipped here: every checked row's
                    // activity and order must exist.
                    if (con.ExecuteScalar(
                            "SELECT 1 WHERE EXISTS(SELECT * FROM t..Activities WHERE ActivityID = @0)",
                            row.AbsenceHourActivityRef) == null)
                    {
                        validationErrors.Add(string.Format(_strings.Get("workplan.create_deviation_period.messages.absence_houractivity_does_not_exist"), row.AbsenceHourActivityRef));
                    }
                    if (con.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM c..ORDRE WHERE Ordrenr = @0)",
                            row.AbsenceOrderRef) == null)
                    {
                        validationErrors.Add(string.Format(_strings.Get("workplan.create_deviation_period.messages.absence_order_does_not_exist"), row.AbsenceOrderRef));
                    }
                }
            }
            if (validationErrors.Count > 0)
            {
                throw new InvalidFieldException(string.Join(Environment.NewLine, validationErrors));
            }

            // One database object for all rows, opened again for each row as in CreateDeviations.
            var inputDb = _workPlanDbSource.CreateWorkPlanDb();
            
            foreach (var row in checkedRows)
            {
                inputDb.Open();
                
                // One absence row per changed deviation row, for the wizard's Employee with the
                // row's absence order and activity. Save comes before RecalculateAbsenceRow, which
                // is given the new row's Id.
                foreach (var id in row.CreatedDeviationRowIds)
                {
                    var af = inputDb.CreateAbsenceRow(id, Employee, row.AbsenceOrderRef, row.AbsenceHourActivityRef);

                    inputDb.Save();
                    inputDb.RecalculateAbsenceRow(af.Id);

                    _userActionLogger.UserAction(new CreateAbsenceUserAction(af.Id));
                }
            }

            return true;
        }
        
        /// <summary>
        /// An empty array when nothing has been fetched; otherwise a deferred filter over the
        /// current collection.
        /// </summary>
        private IEnumerable<CreateDeviationAbsenceViewRow> GetCheckedRows()
        {
            if (_viewRows == null) return new CreateDeviationAbsenceViewRow[0];

            return _viewRows.Where(x => x.IsSelected);
        }

        /// <summary>
        /// Builds one selected row per work plan of the Rule type that belongs to Employee and has
        /// at least one row dated within the period. If FromDate is after ToDate it only shows a
        /// message, leaving _viewRows as it was.
        /// </summary>
        private void CreateRuleList()
        {
            if (FromDate > ToDate)
            {
                MessageBox.Show(_strings.Get("workplan.create_deviation_period.messages.from_date_after_to_date"));
                return;
            }

            RulesGrid.ItemsSource = null;
            _viewRows = new ObservableCollection<CreateDeviationAbsenceViewRow>();

            // With no employee the grid stays empty and no message is shown.
            if (Employee == 0)
            {
                return;
            }

            var db = _workPlanDbSource.CreateWorkPlanDb();

            db.Open();

            // Example: a plan with rows on 5 and 20 March is excluded for 10–15 March but included
            // for 1–10 March. The first ToList runs the query, so the projection into view rows
            // happens in memory.
            var r = (from wp in db.UniT.WorkPlans
                     where wp.EmployeeRef == Employee
                           && wp.Type == (int) Data.WorkPlanRegType.Rule
                           && wp.Rows.Any(x => x.Date >= FromDate && x.Date <= ToDate)
                     select wp)
                .ToList()
                .Select(wp => new CreateDeviationAbsenceViewRow
                {
                    FromDate = FromDate,
                    ToDate = ToDate,
                    Description = wp.Description,
                    Amount = 0,
                    OrderRef = wp.OrderRef,
                    HourActivityRef = wp.HourActivityRef,
                    WorkPlanRef = wp.Id,
                    ToEmployee = ToEmployee,
                    ToHourActivityRef = ToHourActivityRef == 0 ? wp.HourActivityRef : ToHourActivityRef,
                    AbsenceHourActivityRef = AbsenceHourActivityRef,
                    AbsenceOrderRef = AbsenceOrderRef,
                    IsSelected = true
                })
                .ToList();

            if (r.Count > 0)
            {
                _viewRows = new ObservableCollection<CreateDeviationAbsenceViewRow>(r);
                // Overwrites the absence values from the initializer, turning a zero
                // AbsenceOrderRef into each plan's OrderRef.
                SetAbsenceColumnsValues();
                RulesGrid.ItemsSource = _viewRows;
            }
            else
            {
                MessageBox.Show(_strings.Get("workplan.create_deviation_period.messages.no_rules_found"), _strings.Get("workplan.create_deviation_period.messages.captions.no_hits"),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Keeps only the rows that were selected when the deviations were made and sets Step to 1
        /// even when none remain, which enables the absence command and disables the deviation
        /// command.
        /// </summary>
        private void CreateDeviationList()
        {
            // remove unchecked rows   
            _viewRows = new ObservableCollection<CreateDeviationAbsenceViewRow>(_viewRows.Where(x => x.IsSelected));

            if (_viewRows.Count > 0)
            {
                RulesGrid.ItemsSource = _viewRows;
            }
            else
            {
                MessageBox.Show(_strings.Get("workplan.create_deviation_period.messages.no_deviations_found"), _strings.Get("workplan.create_deviation_period.messages.captions.no_hits"),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // After the deviation step every column other than the listed ones becomes read-only,
            // leaving the check box, the absence activity and order as the values the user can
            // still change.
            // Reset restores the original flags.
            foreach (var c in RulesGrid.Columns)
            {
                switch (c.FieldName)
                {
                    case nameof(CreateDeviationAbsenceViewRow.IsSelected):
                    case nameof(CreateDeviationAbsenceViewRow.AbsenceHourActivityRef):
                    case nameof(CreateDeviationAbsenceViewRow.AbsenceOrderRef):
                        break;
                    default:
                        c.ReadOnly = true;
                        break;
                }
            }

            Step = 1;
        }

        /// <summary>
        /// Copies the window's absence values into every row, overwriting edits. Example:
        /// AbsenceOrderRef 0 and a row with OrderRef 12 gives that row AbsenceOrderRef 12.
        /// </summary>
        private void SetAbsenceColumnsValues()
        {
            if (_viewRows == null) return;
            
            foreach (var r in _viewRows)
            {
                r.AbsenceHourActivityRef = AbsenceHourActivityRef;
                if (AbsenceOrderRef != 0)
                {
                    r.AbsenceOrderRef = AbsenceOrderRef;
                }
                else
                {
                    r.AbsenceOrderRef = r.OrderRef;
                }
            }
        }

        /// <summary>
        /// Copies ToHourActivityRef into every row even when it is zero, unlike CreateRuleList's
        /// fallback; ToEmployee is copied only when nonzero, so zero keeps the per-row substitutes.
        /// </summary>
        private void SetAdditionColumnsValues()
        {
            if (_viewRows == null) return;
            
            foreach (var r in _viewRows)
            {
                r.ToHourActivityRef = ToHourActivityRef;
                if (ToEmployee != 0)
                {
                    r.ToEmployee = ToEmployee;
                }
            }
        }

        /// <summary>
        /// Yields every date from from through thru inclusive at midnight, ignoring times. Example:
        /// 30 January 10:00 through 1 February gives 30 and 31 January and 1 February; from after
        /// thru yields nothing.
        /// </summary>
        public IEnumerable<DateTime> EachDay(DateTime from, DateTime thru)
        {
            var day = from.Date;

            while (day.Date <= thru.Date)
            {
                yield return day;
                day = day.AddDays(1);
            }
        }

        #endregion

        #region Events

        private void FetchDataCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Fetching is always possible; the Executed handler asks for confirmation instead when
            // Step is 1.
            e.CanExecute = true;
        }

        private void FetchDataCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // At step 1 the user must confirm, because refetching calls Reset and disables the
            // absence command for the rows already processed.
            if (Step == 1 && MessageBox.Show("Det har blitt opprettet avvik og tillegg, men ikke fravær. Hvis data hentes inn på nytt vil du miste muligheten til å opprette fravær på denne kjøringen. Vil du fortsette?",
                        "Fravær ikke opprettet", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            FetchData();
        }

        private void CreateDeviationsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only before the deviation step has run, or after Reset.
            e.CanExecute = Step == 0;
        }

        private void CreateDeviationsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The wait cursor is cleared in finally on every exit path, including the early
                // returns.
                Mouse.OverrideCursor = Cursors.Wait;
                CreateDeviations();
            }
            catch (InvalidFieldException ex)
            {
                MessageBox.Show(ex.Message, _strings.Get("workplan.create_deviation_period.messages.captions.invalid_values"));
            }
            catch (WorkPlanBudgetNotValidException)
            {
                // CreateDeviations has already shown the budget message, so nothing more is shown.
                return;
            }
            catch (Exception ex)
            {
                // Any other failure is shown with its full ToString text.
                MessageBox.Show(ex.ToString(), _strings.Get("workplan.common.captions.error"),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void CreateAbsenceCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only after CreateDeviationList has run.
            e.CanExecute = Step == 1;
        }

        private void CreateAbsenceCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Exceptions other than InvalidFieldException are not caught here, and the finally
                // block still restores the cursor.
                if (!CreateAbsenceRows())
                {
                    return;
                }
            }
            catch (InvalidFieldException ex)
            {
                MessageBox.Show(ex.Message, _strings.Get("workplan.create_deviation_period.messages.captions.invalid_values"));
                return;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // Reached only when absence creation finished. On invalid values, or an edit the grid
            // cannot end, the early return keeps Step at 1 so the user can correct the absence
            // columns and try again.
            Reset();
        }

        private void SetAbsenceColumnsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Lets the user push the window's absence values into every row, overwriting edits in
            // the grid.
            SetAbsenceColumnsValues();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Only the two activity refs and the window placement are saved; ToEmployee and
            // AbsenceOrderRef start at zero on the next opening.
            _gsettings.Set(GSCategory, "ToHourActivityRef", ToHourActivityRef.ToString());
            _gsettings.Set(GSCategory, "AbsenceHourActivityRef", AbsenceHourActivityRef.ToString());

            var p = new WindowPreferences(this);
            _gsettings.Set("WorkPlan_Main", "WindowPreferences_CreateDeviationWizard", SerializeUtils.ToXmlString(p));
        }

        private void SetAdditionColumnsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Pushes the window's substitute values into every row.
            SetAdditionColumnsValues();
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            Logger.Info("Closing.");
			// This becomes the return value of ShowView, telling the caller whether any deviation
			// was created.
			DialogResult = _deviationsCreated;
            Close();
        }

        #endregion
    }
}
