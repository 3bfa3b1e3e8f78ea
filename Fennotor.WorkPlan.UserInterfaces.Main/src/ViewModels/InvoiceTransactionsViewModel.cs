/*
 * Backs a form that books one invoiceable work-plan entry for an order, followed by per-employee,
 * per-day payroll entries for the same order. The user edits the invoice fields and the payroll
 * defaults. AddEmployeeCommand expands the payroll date range into one InvoiceTransactionRow per
 * day in Rows, DeleteRowCommand removes a row, and CreateTransactionsCommand validates and saves
 * through a work-plan database object. The invoice entry must be saved first: until
 * IsInvoiceRowCreated is true no row in Rows is written, and after that later runs only process
 * rows not yet created. The bindable activity flags open a connection and run a query each time
 * they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Security;
using System.Linq;
using MoreLinq;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.DefaultValues;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    public class InvoiceTransactionsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Opens connections for the activity lookup queries; each lookup creates, opens and
        /// disposes its own connection.
        /// </summary>
        private readonly IConnectionFactory connectionFactory;
        private readonly IFactory<UniTDbContext> uniTDbContextFactory;
        private int orderRef;
        private int invoiceHourActivityRef;
        /// <summary>
        /// Creates a new work-plan database object on each CreateTransactions call; the invoice
        /// entry and every payroll row of that call share that one object.
        /// </summary>
        private readonly IWorkPlanDbSource workPlanDbSource;
        /// <summary>
        /// Supplies the default activity and employee ids at construction and the budget-exceed
        /// switch read while saving.
        /// </summary>
        private readonly ISettingsRepository settings;
        private readonly IAccessProvider accessProvider;
        private readonly IStringProvider strings;
        /// <summary>
        /// Suggests InvoiceReference from the order and InvoicePrice from the invoice activity.
        /// </summary>
        private readonly IDefaultValueProvider defaultValueProvider;
        private int invoiceEmployeeRef;
        private DateTime invoiceDate;
        private decimal invoicePrice;
        private int payrollHourActivityRef;
        private DateTime payrollFromDate;
        private DateTime payrollToDate;
        private decimal payrollAmount;
        private int insertEmployeeRef;

        /// <summary>
        /// Changing the order rewrites OrderRef on every row already in Rows, created ones
        /// included. It then replaces InvoiceReference with the provider's suggestion for the new
        /// order, overwriting any reference typed earlier; a null or non-string suggestion becomes
        /// an empty string.
        /// </summary>
        public int OrderRef
        {
            get => orderRef;
            set
            {
                if (orderRef == value)
                {
                    return;
                }
                orderRef = value;
                OnPropertyChanged(nameof(OrderRef));
                Rows.ForEach(r => r.OrderRef = orderRef);
                InvoiceReference = defaultValueProvider.SuggestValue("Reference", (new
                {
                    OrderRef = orderRef,
                }).ToFieldDictionary()) as string ?? string.Empty;
            }
        }

        public int InvoiceEmployeeRef
        {
            get => invoiceEmployeeRef;
            set
            {
                if (invoiceEmployeeRef == value)
                {
                    return;
                }
                invoiceEmployeeRef = value;
                OnPropertyChanged(nameof(InvoiceEmployeeRef));
            }
        }

        /// <summary>
        /// Raises notifications for the three derived activity flags before the id itself, so their
        /// bindings re-run their queries. It then replaces InvoicePrice with the suggestion for the
        /// new activity.
        /// </summary>
        public int InvoiceHourActivityRef
        {
            get => invoiceHourActivityRef;
            set
            {
                if (invoiceHourActivityRef == value)
                {
                    return;
                }
                invoiceHourActivityRef = value;
                OnPropertyChanged(nameof(InvoiceHourActivityHasBudget));
                OnPropertyChanged(nameof(InvoiceHourActivityIsPayroll));
                OnPropertyChanged(nameof(InvoiceHourActivityIsNotInvoiceable));
                OnPropertyChanged(nameof(InvoiceHourActivityRef));
                // The current activity id is passed as a field dictionary. A null suggestion gives
                // a price of zero, which CreateTransactions later rejects. Any non-null suggestion
                // must be a boxed decimal for the unboxing cast to succeed.
                var invoicePrice = defaultValueProvider.SuggestValue(nameof(InvoicePrice), (new
                {
                    InvoiceHourActivityRef,
                }).ToFieldDictionary());
                InvoicePrice = (decimal)(invoicePrice ?? decimal.Zero);
            }
        }

        public DateTime InvoiceDate
        {
            get => invoiceDate;
            set
            {
                if (Equals(invoiceDate, value))
                {
                    return;
                }
                invoiceDate = value;
                OnPropertyChanged(nameof(InvoiceDate));
            }
        }

        /// <summary>
        /// Quantity for the invoice entry; it starts at 1 (see its field), and zero fails
        /// validation.
        /// </summary>
        public decimal InvoiceAmount
        {
            get => invoiceAmount;
            set
            {
                if (Equals(invoiceAmount, value))
                {
                    return;
                }
                invoiceAmount = value;
                OnPropertyChanged(nameof(InvoiceAmount));
            }
        }

        /// <summary>
        /// Unit price for the invoice entry, normally filled by the InvoiceHourActivityRef setter;
        /// zero fails validation.
        /// </summary>
        public decimal InvoicePrice
        {
            get => invoicePrice;
            set
            {
                if (Equals(invoicePrice, value))
                {
                    return;
                }
                invoicePrice = value;
                OnPropertyChanged(nameof(InvoicePrice));
            }
        }

        public string InvoiceReference
        {
            get => invoiceReference;
            set
            {
                if (string.Equals(invoiceReference, value))
                {
                    return;
                }
                invoiceReference = value;
                OnPropertyChanged(nameof(InvoiceReference));
            }
        }

        public string InvoiceDescription
        {
            get => invoiceDescription;
            set
            {
                if (string.Equals(invoiceDescription, value))
                {
                    return;
                }
                invoiceDescription = value;
                OnPropertyChanged(nameof(InvoiceDescription));
            }
        }

        /// <summary>
        /// Activity copied into new payroll rows by AddEmployee; rows already added keep the value
        /// they were created with.
        /// </summary>
        public int PayrollHourActivityRef
        {
            get => payrollHourActivityRef;
            set
            {
                if (payrollHourActivityRef == value)
                {
                    return;
                }
                payrollHourActivityRef = value;
                OnPropertyChanged(nameof(PayrollHourActivityHasBudget));
                OnPropertyChanged(nameof(PayrollHourActivityIsNotPayroll));
                OnPropertyChanged(nameof(PayrollHourActivityRef));
            }
        }

        /// <summary>
        /// First day, inclusive, that AddEmployee expands into rows; if it is after PayrollToDate,
        /// no rows are added.
        /// </summary>
        public DateTime PayrollFromDate
        {
            get => payrollFromDate;
            set
            {
                if (Equals(payrollFromDate, value))
                {
                    return;
                }
                payrollFromDate = value;
                OnPropertyChanged(nameof(PayrollFromDate));
            }
        }

        /// <summary>
        /// Last day, inclusive, of the range AddEmployee expands.
        /// </summary>
        public DateTime PayrollToDate
        {
            get => payrollToDate;
            set
            {
                if (Equals(payrollToDate, value))
                {
                    return;
                }
                payrollToDate = value;
                OnPropertyChanged(nameof(PayrollToDate));
            }
        }

        /// <summary>
        /// Amount copied into each new payroll row; a zero amount makes that row fail validation
        /// when saving.
        /// </summary>
        public decimal PayrollAmount
        {
            get => payrollAmount;
            set
            {
                if (Equals(payrollAmount, value))
                {
                    return;
                }
                payrollAmount = value;
                OnPropertyChanged(nameof(PayrollAmount));
            }
        }

        public string PayrollDescription
        {
            get => payrollDescription;
            set
            {
                if (string.Equals(payrollDescription, value))
                {
                    return;
                }
                payrollDescription = value;
                OnPropertyChanged(nameof(PayrollDescription));
            }
        }

        /// <summary>
        /// Employee that AddEmployee puts on each new row; while it is zero, CanAddEmployee returns
        /// false.
        /// </summary>
        public int InsertEmployeeRef
        {
            get => insertEmployeeRef;
            set
            {
                if (insertEmployeeRef == value)
                {
                    return;
                }
                insertEmployeeRef = value;
                OnPropertyChanged(nameof(InsertEmployeeRef));
            }
        }


        /// <summary>
        /// These flags have no backing fields: each read calls a helper that opens a database
        /// connection, and the matching Ref setters raise their change notifications.
        /// </summary>
        public bool InvoiceHourActivityHasBudget => HourActivityHasBudget(InvoiceHourActivityRef);

        public bool InvoiceHourActivityIsPayroll => CheckInvoiceHourActivityIsPayroll(InvoiceHourActivityRef);

        public bool InvoiceHourActivityIsNotInvoiceable => !HourActivityIsInvoiceable(InvoiceHourActivityRef);

        public bool PayrollHourActivityHasBudget => HourActivityHasBudget(PayrollHourActivityRef);

        /// <summary>
        /// True when the payroll activity fails the same payroll query that CreateTransactions
        /// applies to each row.
        /// </summary>
        public bool PayrollHourActivityIsNotPayroll => !CheckPayrollHourActivityIsPayroll(PayrollHourActivityRef);

        /// <summary>
        /// Selected row; DeleteRow falls back to it when no parameter is passed and moves it to a
        /// neighbour after deleting it.
        /// </summary>
        public InvoiceTransactionRow CurrentRow
        {
            get => currentRow;
            set
            {
                if (Equals(currentRow, value))
                {
                    return;
                }
                currentRow = value;
                OnPropertyChanged(nameof(CurrentRow));
            }
        }

        /// <summary>
        /// Counts entries saved by CreateTransactions over this view model's lifetime: one for the
        /// invoice entry plus one per payroll row.
        /// </summary>
        public int RowsCreated
        {
            get => rowsCreated;
            private set
            {
                if (rowsCreated == value)
                {
                    return;
                }
                rowsCreated = value;
                OnPropertyChanged(nameof(RowsCreated));
            }
        }

        /// <summary>
        /// Set only after the invoice entry saves, and never reset, so the invoice stage of
        /// CreateTransactions succeeds at most once. IsOrderEditable and IsInvoiceRowEditable
        /// derive from it, so their notifications are raised here too.
        /// </summary>
        public bool IsInvoiceRowCreated
        {
            get => isInvoiceRowCreated;
            private set
            {
                if (isInvoiceRowCreated == value)
                {
                    return;
                }
                isInvoiceRowCreated = value;
                OnPropertyChanged(nameof(IsOrderEditable));
                OnPropertyChanged(nameof(IsInvoiceRowEditable));
                OnPropertyChanged(nameof(IsInvoiceRowCreated));
            }
        }

        /// <summary>
        /// True after the last invoice attempt failed validation or saving; cleared when a later
        /// attempt passes validation.
        /// </summary>
        public bool IsInvoiceRowFailed
        {
            get => isInvoiceRowFailed;
            private set
            {
                if (isInvoiceRowFailed == value)
                {
                    return;
                }
                isInvoiceRowFailed = value;
                OnPropertyChanged(nameof(IsInvoiceRowFailed));
            }
        }

        /// <summary>
        /// Holds the joined validation messages or the error text from the last failed invoice
        /// attempt; a successful save does not clear it.
        /// </summary>
        public string InvoiceRowStatusText
        {
            get => invoiceRowStatusText;
            set
            {
                if (string.Equals(invoiceRowStatusText, value))
                {
                    return;
                }
                invoiceRowStatusText = value;
                OnPropertyChanged(nameof(InvoiceRowStatusText));
            }
        }

        public bool IsOrderEditable => !IsInvoiceRowCreated;

        public bool IsInvoiceRowEditable => !IsInvoiceRowCreated;

        /// <summary>
        /// Payroll rows shown in the grid; saved rows stay in the collection, marked IsCreated and
        /// IsLocked.
        /// </summary>
        public ObservableCollection<InvoiceTransactionRow> Rows { get; } = new ObservableCollection<InvoiceTransactionRow>();


        /// <summary>
        /// Dependencies are stored before any property setter runs, because the
        /// InvoiceHourActivityRef setter calls defaultValueProvider. OrderRef is not set here, so
        /// InvoiceReference stays empty until an order is chosen.
        /// </summary>
        public InvoiceTransactionsViewModel(IConnectionFactory connectionFactory,
            IFactory<UniTDbContext> uniTDbContextFactory,
            IWorkPlanDbSource workPlanDbSource,
            ISettingsRepository settings,
            IAccessProvider accessProvider,
            IStringProvider strings,
            IDefaultValueProvider defaultValueProvider)
        {
            this.connectionFactory = connectionFactory;
            this.uniTDbContextFactory = uniTDbContextFactory;
            this.workPlanDbSource = workPlanDbSource;
            this.settings = settings;
            this.accessProvider = accessProvider;
            this.strings = strings;
            this.defaultValueProvider = defaultValueProvider;
            // Setters return early on an unchanged value, so a setting of 0 leaves the field at 0,
            // raises no notifications and requests no price suggestion.
            InvoiceHourActivityRef = this.settings.GetInt("workplan.invoice_transactions.default_invoice_houractivity");
            PayrollHourActivityRef = this.settings.GetInt("workplan.invoice_transactions.default_payroll_houractivity");
            InvoiceEmployeeRef = this.settings.GetInt("workplan.invoice_transactions.default_invoice_employee");
            // Today is read once, so all three dates get the same day.
            var today = DateTime.Today;
            InvoiceDate = today;
            PayrollFromDate = today;
            PayrollToDate = today;
            CreateTransactionsCommand = new DelegateCommand(CreateTransactions, CanCreateTransactions);
            AddEmployeeCommand = new DelegateCommand(AddEmployee, CanAddEmployee);
            DeleteRowCommand = new DelegateCommand(DeleteRow, CanDeleteRow);
        }

        /// <summary>
        /// True when any order budget has the budget type of the given activity; the query filters
        /// on the activity only, not on the current order. SELECT 1 WHERE EXISTS yields a row only
        /// when a match exists, so a non-null scalar means true.
        /// </summary>
        private bool HourActivityHasBudget(int hourActivityRef)
        {
            using (var connection = connectionFactory.CreateConnection())
            {
                connection.Open();
                return connection.ExecuteScalar(@"SELECT 1 WHERE EXISTS(SELECT * FROM t.[WorkPlan].[OrderBudgets] AS ob INNER JOIN t..Activities AS a ON a.BudgetType = ob.[BudgetTypeId] WHERE a.ActivityID = @0);", hourActivityRef) != null;
            }
        }

        /// <summary>
        /// True when the activity exists with a matching ActivityTypes row and either its type is
        /// not 60 or a Payroll entry references it. Only the InvoiceHourActivityIsPayroll flag uses
        /// it; CreateTransactions does not call it.
        /// </summary>
        private bool CheckInvoiceHourActivityIsPayroll(int hourActivityRef)
        {
            using (var connection = connectionFactory.CreateConnection())
            {
                connection.Open();
                var sql = @"
SELECT 1 WHERE EXISTS(
    SELECT * FROM t..Activities AS a
    INNER JOIN t..ActivityTypes AS at ON at.ActivityType = a.ActivityType
    LEFT JOIN t..Payroll AS p ON p.ActivitiesRef = a.ActivityID
    WHERE a.ActivityID = @0
        AND (a.ActivityType <> 60 OR p.ID IS NOT NULL)
    );
";
                return connection.ExecuteScalar(sql, hourActivityRef) != null;
            }
        }
        /// <summary>
        /// Same query shape as the invoice check, but it accepts type 10 instead of excluding 60;
        /// an activity with a Payroll entry passes either way. Backs
        /// PayrollHourActivityIsNotPayroll and the per-row validation in CreateTransactions.
        /// </summary>
        private bool CheckPayrollHourActivityIsPayroll(int hourActivityRef)
        {
            using (var connection = connectionFactory.CreateConnection())
            {
                connection.Open();
                var sql = @"
SELECT 1 WHERE EXISTS(
    SELECT * FROM t..Activities AS a
    INNER JOIN t..ActivityTypes AS at ON at.ActivityType = a.ActivityType
    LEFT JOIN t..Payroll AS p ON p.ActivitiesRef = a.ActivityID
    WHERE a.ActivityID = @0
        AND (a.ActivityType = 10 OR p.ID IS NOT NULL)
    );
";
                return connection.ExecuteScalar(sql, hourActivityRef) != null;
            }
        }

        /// <summary>
        /// True when the activity row exists with a non-zero ToInvoice column; an unknown id,
        /// including 0, gives false.
        /// </summary>
        private bool HourActivityIsInvoiceable(int hourActivityRef)
        {
            using (var connection = connectionFactory.CreateConnection())
            {
                connection.Open();
                return connection.ExecuteScalar(@"SELECT 1 WHERE EXISTS(SELECT * FROM t..Activities WHERE ActivityID = @0 AND ToInvoice <> 0);",
                           hourActivityRef) != null;
            }
        }

        /// <summary>
        /// Starts at 1, so a fresh form passes the zero-amount check without input.
        /// </summary>
        private decimal invoiceAmount = 1;
        private string invoiceReference = string.Empty;
        private string invoiceDescription = string.Empty;

        private string payrollDescription = string.Empty;
        private InvoiceTransactionRow currentRow;
        private int rowsCreated;
        private bool isInvoiceRowCreated;
        private bool isInvoiceRowFailed;
        private string invoiceRowStatusText;

        public ICommand CreateTransactionsCommand { get; }

        public ICommand AddEmployeeCommand { get; }

        public ICommand DeleteRowCommand { get; }

        private bool CanDeleteRow(object o)
        {
            // Uses the command parameter when one is given, otherwise the selected row; enabled
            // only when that resolves to a row.
            return (o ?? CurrentRow) is InvoiceTransactionRow;
        }
        private void DeleteRow(object o)
        {
            var row = (o ?? CurrentRow) as InvoiceTransactionRow;
            // The position is kept only when the selected row itself is deleted, so selection
            // moves to the row that took its place or to the new last row. Example: with 3 rows
            // and the selected one at index 2, Count becomes 2 after removal and Min(2, 1) selects
            // index 1.
            var index = row == CurrentRow ? Rows.IndexOf(row) : -1;
            Rows.Remove(row);
            if (index >= 0 && Rows.Count > 0)
            {
                CurrentRow = Rows[Math.Min(index, Rows.Count - 1)];
            }
        }

        private bool CanAddEmployee(object o)
        {
            return InsertEmployeeRef != 0;
        }
        /// <summary>
        /// Adds one row per calendar day in the payroll range, each copying the current order,
        /// InsertEmployeeRef, amount, description and payroll activity; FromTime and ToTime keep
        /// their default values. Example: the 1st to the 3rd adds three rows. Nothing checks for
        /// rows already present for the same employee and day, so repeating the command adds
        /// duplicates.
        /// </summary>
        private void AddEmployee(object o)
        {
            var dates = new List<DateTime>();
            // The loop compares full DateTime values, so a time part on PayrollFromDate later than
            // the one on PayrollToDate drops the last day; .Date removes the time from each day
            // that is added.
            for (var date = PayrollFromDate; date <= PayrollToDate; date = date.AddDays(1))
            {
                dates.Add(date.Date);
            }
            foreach (var date in dates)
            {
                var r = new InvoiceTransactionRow()
                {
                    OrderRef = OrderRef,
                    EmployeeRef = InsertEmployeeRef,
                    Amount = PayrollAmount,
                    Date = date,
                    Description = PayrollDescription,
                    HourActivityRef = PayrollHourActivityRef,
                };
                Rows.Add(r);
            }

        }

        /// <summary>
        /// Always enabled; every check happens inside CreateTransactions, and the results are
        /// reported through the status texts.
        /// </summary>
        private bool CanCreateTransactions(object o)
        {
            return true;
        }
        /// <summary>
        /// Runs in two stages on one work-plan database object. The first saves the invoice entry,
        /// unless an earlier call already did; the second saves each payroll row that was not yet
        /// created when the call began. The payroll stage runs only once the invoice entry exists,
        /// so a failed invoice leaves every row untouched.
        /// </summary>
        private void CreateTransactions(object o)
        {
            // Taken before either stage; rows saved by earlier calls are skipped.
            var rows = Rows.Where(r => r.IsCreated == false).ToList();
            var WorkPlanDB = workPlanDbSource.CreateWorkPlanDb();
            if (!IsInvoiceRowCreated)
            {
                // Every check runs and its message is collected, so all problems appear together
                // in InvoiceRowStatusText. The invoiceable query also runs for an id of 0 or less,
                // which adds a second message for that case.
                var validationErrors = new List<string>();
                if (OrderRef <= 0)
                {
                    validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_order"), OrderRef));
                }
                if (InvoiceEmployeeRef <= 0)
                {
                    validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_employee"), InvoiceEmployeeRef));
                }
                if (InvoiceHourActivityRef <= 0)
                {
                    validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_houractivity"), InvoiceHourActivityRef));
                }
                if (!HourActivityIsInvoiceable(InvoiceHourActivityRef))
                {
                    validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.houractivity_not_invoiceable"), InvoiceHourActivityRef));
                }
                if (InvoiceAmount == decimal.Zero)
                {
                    validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_amount"), InvoiceAmount));
                }
                if (InvoicePrice == decimal.Zero)
                {
                    validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_price"), InvoicePrice));
                }
                // Write access is requested even when OrderRef is invalid; the result decides one
                // more message.
                var access = accessProvider.GetOrderAccess(OrderRef);
                if (!access.CanWrite)
                {
                    validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.no_order_access"), OrderRef));
                }

                if (validationErrors.Count == 0)
                {
                    IsInvoiceRowFailed = false;
                    try
                    {
                        WorkPlanDB.Open();
                        // InsertWorkPlan creates a single-registration entry with a fixed
                        // description text. The entry's fields are then filled from the invoice
                        // inputs, with start and end both on InvoiceDate.
                        var wp = WorkPlanDB.InsertWorkPlan(WorkPlanRegType.Single, "Fakturerbart oppdrag");
                        wp.OrderRef = OrderRef;
                        wp.EmployeeRef = InvoiceEmployeeRef;
                        wp.HourActivityRef = InvoiceHourActivityRef;
                        wp.Description = InvoiceDescription;
                        wp.Reference = InvoiceReference ?? string.Empty;
                        wp.StartDate = InvoiceDate;
                        wp.EndDate = InvoiceDate;
                        // A single work-plan row carries the amount on InvoiceDate, with both
                        // times built from DateTime.MinValue; a separate invoice row attached to
                        // the entry holds the amount and the unit price.
                        var wpr = WorkPlanDB.InsertRow(wp);
                        wpr.Date = InvoiceDate;
                        wpr.FromTime = DateTime.MinValue.ToSqlTime();
                        wpr.ToTime = DateTime.MinValue.ToSqlTime();
                        wpr.Amount = InvoiceAmount;
                        var wpir = WorkPlanDB.UniT.WorkPlanInvoiceRows.Create();
                        wpir.WorkPlan = wp;
                        wpir.Amount = InvoiceAmount;
                        wpir.Price = InvoicePrice;
                        WorkPlanDB.UniT.WorkPlanInvoiceRows.Add(wpir);
                        // The budget check runs only for activities tied to an order budget type.
                        // A failed check blocks the save unless the workplan.budget.allow_exceed
                        // setting is non-zero, and the exception is thrown before Save is reached.
                        if (InvoiceHourActivityHasBudget)
                        {
                            var budgetCheckResult = WorkPlanDB.CheckBudget(new[] { wpr });
                            if (!budgetCheckResult.IsValid && settings.GetInt("workplan.budget.allow_exceed") == 0)
                            {
                                throw new WorkPlanBudgetNotValidException(budgetCheckResult);
                            }
                        }
                        WorkPlanDB.Save();
                        // Set only after Save returns, which lets the payroll stage below run in
                        // the same call.
                        IsInvoiceRowCreated = true;
                        RowsCreated++;
                    }
                    catch (WorkPlanBudgetNotValidException ex)
                    {
                        // Budget failures show the check's description; any other exception shows
                        // its full text, stack trace included. Both leave IsInvoiceRowCreated
                        // false, so the next call retries the invoice entry.
                        InvoiceRowStatusText = strings.Get("workplan.invoice_transactions.messages.error_invoice_budget_exceeded") + "\n" + ex.Result.Description;
                        IsInvoiceRowFailed = true;
                    }
                    catch (Exception ex)
                    {
                        InvoiceRowStatusText = strings.Get("workplan.invoice_transactions.messages.error_creating_invoice_row") + "\n" + ex.ToString();
                        IsInvoiceRowFailed = true;
                    }
                }
                else
                {
                    InvoiceRowStatusText = string.Join(" ", validationErrors);
                    IsInvoiceRowFailed = true;
                }
            }

            // Reached right after a successful invoice save, or on any later call.
            if (IsInvoiceRowCreated)
            {
                foreach (var row in rows)
                {
                    if (row.IsCreated == false)
                    {
                        // The row checks match the invoice ones, except that the activity must
                        // pass the payroll query instead of the invoiceable one and there is no
                        // price check.
                        var validationErrors = new List<string>();
                        if (row.OrderRef <= 0)
                        {
                            validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_order"), row.OrderRef));
                        }
                        if (row.EmployeeRef <= 0)
                        {
                            validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_employee"), row.EmployeeRef));
                        }
                        if (row.HourActivityRef <= 0)
                        {
                            validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_houractivity"), row.HourActivityRef));
                        }
                        if (row.Amount == decimal.Zero)
                        {
                            validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.invalid_amount"), row.Amount));
                        }
                        if (!CheckPayrollHourActivityIsPayroll(row.HourActivityRef))
                        {
                            validationErrors.Add(strings.Get("workplan.invoice_transactions.validation_errors.houractivity_must_be_hours_or_have_payrollsetting"));
                        }
                        var access = accessProvider.GetOrderAccess(row.OrderRef);
                        if (!access.CanWrite)
                        {
                            validationErrors.Add(String.Format(strings.Get("workplan.invoice_transactions.validation_errors.no_order_access"), row.OrderRef));
                        }

                        // A row that fails validation is marked failed and not saved; the loop
                        // goes on to the next row.
                        if (validationErrors.Count > 0)
                        {
                            row.StatusText = string.Join(" ", validationErrors);
                            row.IsFailed = true;
                        }
                        else
                        {
                            row.IsFailed = false;
                            try
                            {
                                WorkPlanDB.Open();
                                // Each row becomes its own work-plan entry on row.Date with the
                                // row's description (null becomes empty) and one work-plan row
                                // carrying its times and amount.
                                var wp = WorkPlanDB.InsertWorkPlan(WorkPlanRegType.Single, row.Description ?? string.Empty);
                                wp.OrderRef = row.OrderRef;
                                wp.EmployeeRef = row.EmployeeRef;
                                wp.HourActivityRef = row.HourActivityRef;
                                wp.StartDate = row.Date;
                                wp.EndDate = row.Date;
                                var wpr = WorkPlanDB.InsertRow(wp);
                                wpr.Date = row.Date;
                                wpr.FromTime = row.FromTime.ToSqlTime();
                                wpr.ToTime = row.ToTime.ToSqlTime();
                                wpr.Amount = row.Amount;
                                // Same budget rule as the invoice entry, checked per row against
                                // the row's own activity.
                                if (HourActivityHasBudget(row.HourActivityRef))
                                {
                                    var budgetCheckResult = WorkPlanDB.CheckBudget(new[] { wpr });
                                    if (!budgetCheckResult.IsValid && settings.GetInt("workplan.budget.allow_exceed") == 0)
                                    {
                                        throw new WorkPlanBudgetNotValidException(budgetCheckResult);
                                    }
                                }
                                // After Save the row is locked and marked created, so later calls
                                // skip it; RowsCreated grows by one for each saved row.
                                WorkPlanDB.Save();
                                row.IsLocked = true;
                                row.IsCreated = true;
                                row.StatusText = strings.Get("workplan.invoice_transactions.messages.created");
                                RowsCreated++;
                            }
                            catch (WorkPlanBudgetNotValidException ex)
                            {
                                // A budget failure marks only this row, and the loop continues.
                                row.StatusText = strings.Get("workplan.invoice_transactions.messages.error_payroll_budget_exceeded") + "\n" + ex.Result.Description;
                                row.IsFailed = true;
                            }
                            catch (Exception ex)
                            {
                                // Any other error is written to the row and then rethrown, which
                                // ends the loop: rows after it keep their earlier state, and the
                                // exception leaves the command.
                                row.StatusText = strings.Get("workplan.invoice_transactions.messages.error_creating_payroll_row") + "\n" + ex.ToString();
                                row.IsFailed = true;
                                throw;
                            }
                        }
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter calls this after its value changes; derived flags are notified from the
        /// setters of the values they depend on.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// One pending or saved payroll entry in the grid. CreateTransactions reads its fields and
        /// writes back IsFailed, IsCreated, IsLocked and StatusText.
        /// </summary>
        public class InvoiceTransactionRow : INotifyPropertyChanged
        {
            private int orderRef;
            private int employeeRef;
            private int hourActivityRef;
            private DateTime date;
            private DateTime fromTime;
            private DateTime toTime;
            private decimal amount;
            private string description;
            private bool isLocked;
            private bool isCreated;
            private bool isFailed;
            private string statusText;

            public int OrderRef
            {
                get => orderRef;
                set
                {
                    if (orderRef == value)
                    {
                        return;
                    }
                    orderRef = value;
                    OnPropertyChanged(nameof(OrderRef));
                }
            }

            public int EmployeeRef
            {
                get => employeeRef;
                set
                {
                    if (employeeRef == value)
                    {
                        return;
                    }
                    employeeRef = value;
                    OnPropertyChanged(nameof(EmployeeRef));
                }
            }

            public int HourActivityRef
            {
                get => hourActivityRef;
                set
                {
                    if (hourActivityRef == value)
                    {
                        return;
                    }
                    hourActivityRef = value;
                    OnPropertyChanged(nameof(HourActivityRef));
                }
            }


            public DateTime Date
            {
                get => date;
                set
                {
                    if (Equals(date, value))
                    {
                        return;
                    }
                    date = value;
                    OnPropertyChanged(nameof(Date));
                }
            }

            /// <summary>
            /// Also raises FromTimeText, so controls bound to either form refresh.
            /// </summary>
            public DateTime FromTime
            {
                get => fromTime;
                set
                {
                    if (Equals(fromTime, value))
                    {
                        return;
                    }
                    fromTime = value;
                    OnPropertyChanged(nameof(FromTimeText));
                    OnPropertyChanged(nameof(FromTime));
                }
            }

            /// <summary>
            /// Also raises ToTimeText, so controls bound to either form refresh.
            /// </summary>
            public DateTime ToTime
            {
                get => toTime;
                set
                {
                    if (Equals(toTime, value))
                    {
                        return;
                    }
                    toTime = value;
                    OnPropertyChanged(nameof(ToTimeText));
                    OnPropertyChanged(nameof(ToTime));
                }
            }

            public decimal Amount
            {
                get => amount;
                set
                {
                    if (Equals(amount, value))
                    {
                        return;
                    }
                    amount = value;
                    OnPropertyChanged(nameof(Amount));
                }
            }

            public string Description
            {
                get => description;
                set
                {
                    if (string.Equals(description, value))
                    {
                        return;
                    }
                    description = value;
                    OnPropertyChanged(nameof(Description));
                }
            }

            /// <summary>
            /// Text view of FromTime through TimeUtils. Input equal to the current formatted text
            /// is ignored; anything else is parsed by TimeUtils.TextToTime and stored through
            /// FromTime.
            /// </summary>
            public string FromTimeText
            {
                get => TimeUtils.TimeToText(FromTime);
                set
                {
                    if (string.Equals(FromTimeText, value))
                    {
                        return;
                    }
                    FromTime = TimeUtils.TextToTime(value);
                    OnPropertyChanged(nameof(FromTimeText));
                }
            }
            /// <summary>
            /// Text view of ToTime, with the same comparison and parsing as FromTimeText.
            /// </summary>
            public string ToTimeText
            {
                get => TimeUtils.TimeToText(ToTime);
                set
                {
                    if (string.Equals(ToTimeText, value))
                    {
                        return;
                    }
                    ToTime = TimeUtils.TextToTime(value);
                    OnPropertyChanged(nameof(ToTimeText));
                }
            }

            /// <summary>
            /// Set together with IsCreated after a successful save of this row.
            /// </summary>
            public bool IsLocked
            {
                get => isLocked;
                set
                {
                    if (isLocked == value)
                    {
                        return;
                    }
                    isLocked = value;
                    OnPropertyChanged(nameof(IsLocked));
                }
            }

            /// <summary>
            /// Rows with IsCreated true are left out of every later CreateTransactions run.
            /// </summary>
            public bool IsCreated
            {
                get => isCreated;
                set
                {
                    if (isCreated == value)
                    {
                        return;
                    }
                    isCreated = value;
                    OnPropertyChanged(nameof(IsCreated));
                }
            }

            public bool IsFailed
            {
                get => isFailed;
                set
                {
                    if (isFailed == value)
                    {
                        return;
                    }
                    isFailed = value;
                    OnPropertyChanged(nameof(IsFailed));
                }
            }

            /// <summary>
            /// Holds the joined validation messages, the created message, or the error text from
            /// the last save attempt on this row.
            /// </summary>
            public string StatusText
            {
                get => statusText;
                set
                {
                    if (string.Equals(statusText, value))
                    {
                        return;
                    }
                    statusText = value;
                    OnPropertyChanged(nameof(StatusText));
                }
            }


            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
