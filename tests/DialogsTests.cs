using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.Services;
using Fennotor.WorkPlan.Data.Main.UserActions;
using Fennotor.WorkPlan.UserInterfaces.Main.Enums;
using Fennotor.WorkPlan.UserInterfaces.Main.Prompts;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Services;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UserInterfaces.Main.Views;
using Fennotor.WorkPlan.WorkAssignment.UI.ViewModels;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class DialogsTests
    {
        /// <summary>
        /// Records every row id it is given and runs OnFinalize after recording. It reports success
        /// for every id except 2, so rows 1, 2, 3 give two accepted rows.
        /// </summary>
        private class Finalizer : IWorkPlanRowFinalizer
        {
            public List<int> Rows = new List<int>();
            /// <summary>
            /// The default does nothing; a test can replace it to act in the middle of a run, as
            /// the cancel test does.
            /// </summary>
            public Action<int> OnFinalize = id => { };
            public bool Finalize(int workPlanRowId) { Rows.Add(workPlanRowId); OnFinalize(workPlanRowId); return workPlanRowId != 2; }
        }

        private class Copier : IWorkPlanCopier
        {
            /// <summary>
            /// Shared with the CopyService that made this copier, so copies from all copiers end up
            /// in one list.
            /// </summary>
            public List<(int Source, int Employee)> Copies;
            public int Source;
            /// <summary>
            /// Must be set before Copy is called, because Copy invokes it without a null check. The
            /// caller fills in the new plan here, and its EmployeeRef becomes the copy's target.
            /// </summary>
            public Action<Data.EFModels.WorkPlan.WorkPlan> WorkPlanAction { get; set; }
            /// <summary>
            /// Records the source plan and target employee as one pair and always returns 0.
            /// </summary>
            public int Copy()
            {
                var copy = new Data.EFModels.WorkPlan.WorkPlan();
                WorkPlanAction(copy);
                Copies.Add((Source, copy.EmployeeRef));
                return 0;
            }
            public void Dispose() { }
        }

        private class CopyService : IWorkPlanCopyService
        {
            public List<(int Source, int Employee)> Copies = new List<(int, int)>();
            /// <summary>
            /// Each copier keeps its source plan id and points at the service's list, so the test
            /// reads every copy from copyService.Copies.
            /// </summary>
            public IWorkPlanCopier GetCopier(int workPlanId) => new Copier { Source = workPlanId, Copies = Copies };
        }

        /// <summary>
        /// Connections come from the wrapped factory; GetSettings returns null and the WorkPlanDB
        /// gets only the factory, with null for its other arguments.
        /// </summary>
        private class DbSource : IWorkPlanDbSource
        {
            private readonly IConnectionFactory connectionFactory;
            public DbSource(IConnectionFactory connectionFactory) { this.connectionFactory = connectionFactory; }
            public ISettingsRepository GetSettings() => null;
            public DbConnection CreateConnection() => connectionFactory.CreateConnection();
            public WorkPlanDB CreateWorkPlanDb() => new WorkPlanDB(connectionFactory, null, null, null, null, null);
        }

        /// <summary>
        /// Shared date for the rows and periods in these tests; the periods below run from here to
        /// six days later.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>
        /// Builds one finalize row per order ref, with RowId counting from 1. For example,
        /// FinalizeRows(20, 0) gives row 1 with order 20 and row 2 with order 0, both for employee
        /// 10 on Day.
        /// </summary>
        private static DataTable FinalizeRows(params int[] orderRefs) =>
            TableDb.Table("RowId,Date,EmployeeRef,OrderRef,HourActivityRef,Amount,FromTime,ToTime,Description",
                orderRefs.Select((order, i) => new object[] { i + 1, Day, 10, order, 3, 7.5m, Day, Day, "x" }).ToArray());

        [Fact]
        public void WorkAssignments_RefreshUsesTheEnteredBounds_AndApproveMarksOnlyCheckedOpenRows()
        {
            var db = new TableDb
            {
                Tables = sql => TableDb.Table("Id,Date,EmployeeRef,OrderRef,HourActivityRef,Amount,FromTime,ToTime,Description,IsConfirmed,IsApproved",
                    new object[] { 1, Day, 10, 20, 3, 7.5m, Day, Day, "Bring keys", false, false },
                    new object[] { 2, Day, 11, 20, 3, 4m, Day, Day, null, true, true },
                    new object[] { 3, Day, 12, 20, 3, 4m, Day, Day, null, false, false })
            };
            var vm = new WorkAssignmentViewModel(db) { FromEmployee = 10, ToOrder = 20 };

            vm.Refresh();
            // Only one statement has run so far, the load. Its positional arguments follow the
            // bounds: "0" holds FromEmployee 10, "1" stays null because ToEmployee was never set,
            // and "3" holds ToOrder 20.
            var args = db.Statements.Single().Args;
            Assert.Equal(10, args["0"]);
            Assert.Null(args["1"]);
            Assert.Equal(20, args["3"]);
            Assert.Equal(3, vm.WorkAssignments.Count);
            // Only row 1 has a description, so it is the only remark.
            Assert.Equal(1, vm.Remarks.Single().RowId);

            // Row Id 2 is already confirmed and approved, and row Id 3 is open. Checking both
            // should approve only Id 3, and the single UPDATE must carry 3 as its argument.
            vm.WorkAssignments[1].IsSelected = true;
            vm.WorkAssignments[2].IsSelected = true;
            vm.ApproveSelected();

            var update = db.Statements.Single(s => s.Sql.StartsWith("UPDATE"));
            Assert.Contains("IsApproved = 1", update.Sql);
            Assert.Equal(3, update.Args["0"]);
            // After approving, the list is loaded again, so the last statement is a SELECT.
            Assert.StartsWith("SELECT", db.Statements.Last().Sql);
        }

        [Fact]
        public void Finalize_PreviewLeavesRowsWithoutOrderOut_UnlessTheSettingAllowsThem()
        {
            var db = new TableDb { Tables = sql => FinalizeRows(20, 0) };
            var settings = new FakeSettings();
            var vm = new FinalizeViewModel(db, new Finalizer(), new FakeUserSettings(), settings, new ActionLog()) { FromDate = Day, ToDate = Day.AddDays(6), EmployeeRef = 10 };

            vm.Preview();
            // Row 2 has order 0, so it is left out until the setting allows rows without an order.
            // The query still receives 0 as its OrderRef argument and the entered end date as
            // ToDate.
            Assert.Equal(new[] { 1 }, vm.Rows.Select(r => r.RowId));
            Assert.Equal(Day.AddDays(6), db.Statements[0].Args["ToDate"]);
            Assert.Equal(0, db.Statements[0].Args["OrderRef"]);

            settings["workplan.allow_finalizing_orderless_rows"] = "1";
            vm.Preview();
            Assert.Equal(2, vm.Rows.Count);
        }

        [Fact]
        public async Task Finalize_HandsEveryRowToTheFinalizer_CountsTheAcceptedOnes_AndLogsTheRun()
        {
            var finalizer = new Finalizer();
            var log = new ActionLog();
            var vm = new FinalizeViewModel(new TableDb { Tables = sql => FinalizeRows(20, 21, 22) }, finalizer, new FakeUserSettings(), new FakeSettings(), log);

            // Each of rows 1, 2 and 3 goes to the finalizer in turn. Row 2 is refused, so
            // RowsGenerated is 2, the flags read true, false, true, and the single log entry must
            // mention the count of 2.
            await vm.FinalizeRows();

            Assert.Equal(new[] { 1, 2, 3 }, finalizer.Rows);
            Assert.Equal(2, vm.RowsGenerated);
            Assert.Equal(new[] { true, false, true }, vm.Rows.Select(r => r.IsFinalized));
            Assert.Contains(" 2 rader", log.Single().Description);
            // IsBusy must be cleared again once the run has finished.
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public async Task Finalize_CancelStopsBeforeTheNextRow()
        {
            var finalizer = new Finalizer();
            var vm = new FinalizeViewModel(new TableDb { Tables = sql => FinalizeRows(20, 21, 22) }, finalizer, new FakeUserSettings(), new FakeSettings(), new ActionLog());
            // Cancelling from inside the first Finalize call must stop the loop before row 2. Only
            // row 1 is handed over, and it is still counted because the finalizer accepted it.
            finalizer.OnFinalize = id => vm.Cancel();

            await vm.FinalizeRows();

            Assert.Equal(new[] { 1 }, finalizer.Rows);
            Assert.Equal(1, vm.RowsGenerated);
        }

        [Fact]
        public void Finalize_ThePeriodIsKeptInTheUserSettings()
        {
            var gsettings = new FakeUserSettings();
            var vm = new FinalizeViewModel(new TableDb(), new Finalizer(), gsettings, new FakeSettings(), new ActionLog());
            vm.LoadDateSelection();
            // With nothing stored in the user settings yet, the period starts at today.
            Assert.Equal(DateTime.Today, vm.FromDate);

            vm.FromDate = Day;
            vm.ToDate = Day.AddDays(6);
            vm.SaveDateSelection();
            var next = new FinalizeViewModel(new TableDb(), new Finalizer(), gsettings, new FakeSettings(), new ActionLog());
            next.LoadDateSelection();

            // The start date is stored as a yyyy-MM-dd string under the view's own key, and a
            // second view model that shares the user settings reads the same period back.
            Assert.Equal("2024-03-04", gsettings["WorkPlanFinalizeView/FromDate"]);
            Assert.Equal(Day, next.FromDate);
            Assert.Equal(Day.AddDays(6), next.ToDate);
        }

        [Fact]
        public void Finalizer_LocksTheRowAndQueuesItsHours_AndLogsOnlyWhenTheRowWasOpen()
        {
            // Every write reports 2 affected rows, which the finalizer takes to mean the row was
            // still open.
            var db = new TableDb { Affected = sql => 2 };
            var log = new ActionLog();
            var finalizer = new TimeregWorkPlanRowFinalizer(db, log);

            Assert.True(finalizer.Finalize(42));
            // Locking the row and queuing its hours for import happen in one statement. The row id
            // is passed as argument "0".
            var statement = db.Statements.Single();
            Assert.Contains("SET IsFinalized = 1", statement.Sql);
            Assert.Contains("INSERT INTO t..Import_TransMain", statement.Sql);
            Assert.Equal(42, statement.Args["0"]);
            Assert.Equal(600, statement.Args["1"]);
            Assert.IsType<GenerateRowUserAction>(log.Single());

            // With 0 rows affected the row was already locked, so Finalize returns false and the
            // log keeps its single entry.
            db.Affected = sql => 0;
            Assert.False(finalizer.Finalize(42));
            Assert.Single(log);
        }

        [Fact]
        public void CopyPlans_EachCheckedPlanGoesOnceToEveryOtherChosenEmployee()
        {
            var db = new TableDb
            {
                Tables = sql => TableDb.Table("Id,Type,OrderRef,HourActivityRef,Description,StartDate,EndDate",
                    new object[] { 5, 1, 20, 3, "Rule", Day, Day.AddYears(1) },
                    new object[] { 6, 4, 20, 3, "Single", Day, Day })
            };
            var copyService = new CopyService();
            var vm = new CopyWorkPlanViewModel(db, copyService) { EmployeeNo = 10 };
            // Only plan 5 is checked; plan 6 must not be copied.
            vm.Plans[0].IsSelected = true;
            // Employee 11 is added twice, and 10 is the plan's own employee. Neither the repeat
            // nor 10 should get a copy, so only (5, 11) and (5, 12) remain, in the order they were
            // added.
            vm.AddEmployeeNo = 11;
            vm.AddEmployeeNo = 11;
            vm.AddEmployeeNo = 10;
            vm.AddEmployeeNo = 12;

            vm.Finish();

            // The plans are loaded once, for EmployeeNo 10.
            Assert.Equal(10, db.Statements.Single().Args["EmployeeRef"]);
            Assert.Equal(new[] { (5, 11), (5, 12) }, copyService.Copies);
            Assert.Equal(2, vm.PlansCopied);
        }

        [Fact]
        public void RuleRenewal_ProposesTheNewEndFromTheRuleSettings()
        {
            var db = new TableDb
            {
                Tables = sql => TableDb.Table("WorkPlanId,OrderRef,EmployeeRef,HourActivityRef,Description,StartDate,EndDate",
                    new object[] { 5, 20, 10, 3, "Rule", new DateTime(2024, 1, 1), new DateTime(2024, 12, 31) })
            };
            // The rule length is one year, and the end date method is chosen through the setting
            // value "1".
            var settings = new FakeSettings { ["workplan.rule.default_length_years"] = "1", ["workplan.rule.default_enddate_calculation_method"] = "1" };
            var vm = new RuleRenewalViewModel(db, new DbSource(db), new EndDateCalculationService(settings)) { OrderRef = 20 };

            vm.Refresh();

            Assert.Equal(20, db.Statements.Single().Args["OrderRef"]);
            // The rule runs for one calendar year. With these settings the expected new end date
            // is a date early in the third following year, and the rule's status must stay None.
            Assert.Equal(new DateTime(2027, 1, 3), vm.Rules.Single().NewEndDate);
            Assert.Equal(RenewableRuleStatus.None, vm.Rules.Single().Status);
        }

        [Fact]
        public void OrderManager_LinksAnEmployeeOnlyOnce_AndRemovesByLink()
        {
            var db = new TableDb { Tables = sql => TableDb.Table("Id,EmployeeRef", new object[] { 8, 11 }) };
            var vm = new OrderManagerViewModel(db) { OrderRef = 20, EmployeeRef = 11 };

            vm.AddEmployee();
            // The insert is the second recorded statement. It guards with NOT EXISTS, so adding
            // the same employee to the order again adds no second link.
            var insert = db.Statements[1];
            Assert.Contains("WHERE NOT EXISTS", insert.Sql);
            Assert.Equal(20, insert.Args["0"]);
            Assert.Equal(11, insert.Args["1"]);

            vm.Remove(vm.Links.Single());
            // Removing passes the link's Id 8, not the employee ref 11, to the DELETE, which is
            // the fourth recorded statement.
            Assert.Equal(8, db.Statements[3].Args["0"]);
            Assert.StartsWith("DELETE", db.Statements[3].Sql);
        }

        [Fact]
        public void Users_SaveStoresTheUserUnderItsNumber_AndRefusesNumbersBelowOne()
        {
            var db = new TableDb { Tables = sql => TableDb.Table("UserNumber,Name", new object[] { 7, "Kari" }) };
            var vm = new UsersViewModel(db);
            vm.New();
            vm.CurrentRow.Name = "Kari";

            // The new user has no number yet, so Save sends nothing to the database and the fields
            // stay open for editing.
            vm.Save();
            Assert.Empty(db.Statements);
            Assert.True(vm.TextsEnabled);

            vm.CurrentRow.UserNumber = 7;
            vm.Save();
            // One statement tries an update first and inserts only when no row was updated. The
            // name is passed as argument "1".
            Assert.Contains("IF @@ROWCOUNT = 0 INSERT", db.Statements[0].Sql);
            Assert.Equal("Kari", db.Statements[0].Args["1"]);
            Assert.False(vm.TextsEnabled);
            // After saving, the list is reloaded and the reloaded row becomes the current row
            // again.
            Assert.Same(vm.Rows.Single(), vm.CurrentRow);
        }

        [Fact]
        public void ColorSettings_SaveDeletesRemovedLines_InsertsNewOnes_AndSkipsLinesWithoutEmployee()
        {
            var db = new TableDb
            {
                Tables = sql => TableDb.Table("Id,EmployeeRef,ColorCode", new object[] { 1, 10, "#FF0000FF" }, new object[] { 2, 11, "#FF00FF00" })
            };
            var vm = new WorkPlanColorSettingsViewModel(db);
            // The edits cover each case: removing Id 2, changing the colour of Id 1, adding a line
            // for employee 12, and adding a line with no employee.
            vm.EmployeeColorSettings.RemoveAt(1);
            vm.EmployeeColorSettings[0].ColorCode = "#FFFF0000";
            vm.EmployeeColorSettings.Add(new WorkPlanColorSettingsViewModel.EmployeeColorSetting { EmployeeRef = 12, ColorCode = "#FF000000" });
            vm.EmployeeColorSettings.Add(new WorkPlanColorSettingsViewModel.EmployeeColorSetting { ColorCode = "#FF000000" });

            vm.Save();

            // The first statement is the initial load. The writes then follow in order: delete,
            // update, insert. The line with no employee produces no write.
            var writes = db.Statements.Skip(1).ToList();
            Assert.Equal(3, writes.Count);
            Assert.StartsWith("DELETE", writes[0].Sql);
            Assert.Equal(2, writes[0].Args["0"]);
            Assert.StartsWith("UPDATE", writes[1].Sql);
            Assert.Equal("#FFFF0000", writes[1].Args["2"]);
            Assert.StartsWith("INSERT", writes[2].Sql);
            Assert.Equal(12, writes[2].Args["0"]);
        }

        [Fact]
        public void InvoicePayroll_EveryInvoiceLineNeedsAnAmount()
        {
            var vm = new InvoicePayrollViewModel(new DbSource(new TableDb()));
            vm.InvoiceRows.Add(new WorkPlanInvoiceRow { Amount = 2m, Price = 500m });
            // One row with an amount is valid. A second row with a price but no amount makes the
            // whole list invalid.
            Assert.True(vm.Validate());

            vm.InvoiceRows.Add(new WorkPlanInvoiceRow { Price = 500m });
            Assert.False(vm.Validate());
        }

        [Fact]
        public void Settings_ADecimalCommaIsSavedAsThatDecimal()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under this culture a comma is the decimal separator, so "2,5" must be stored as
            // "2.5", while "162.5" is stored unchanged.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("nb-NO");
            try
            {
                var settings = new FakeSettings();
                var vm = new WorkPlanSettingsViewModel(settings, new KeyStrings());

                vm.Settings.Single(s => s.Name == "workplan.month_factor").Value = "2,5";
                vm.Settings.Single(s => s.Name == "workplan.hours_per_month").Value = "162.5";
                vm.Save();

                Assert.Equal(("2.5", "162.5"), (settings["workplan.month_factor"], settings["workplan.hours_per_month"]));
            }
            finally
            {
                // The culture is restored even if an assertion fails, so other tests on this
                // thread keep their culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Deviations_RemovingAbsenceUnlinksOnlyCheckedRowsWithAbsence_ThenCleansUp()
        {
            var db = new TableDb
            {
                Tables = sql => sql.Contains("AbsenceRowRef") ? TableDb.Table("AbsenceRowRef", new object[] { 40 }) :
                    TableDb.Table("RowId,Date,FromTime,ToTime,Amount,RuleAmount,HasAbsence,Additions",
                    new object[] { 1, Day, Day, Day, 0m, 7.5m, true, 0 },
                    new object[] { 2, Day, Day, Day, 0m, 7.5m, false, 1 },
                    new object[] { 3, Day, Day, Day, 0m, 7.5m, true, 0 })
            };
            var log = new ActionLog();
            var vm = new DeleteDeviationsAdditionsInPeriodViewModel(db, new DbSource(db), log) { WorkPlanRef = 5, FromDate = Day, ToDate = Day.AddDays(6) };
            vm.Refresh();
            // Rows 1 and 2 are checked, but row 2 has no absence. The unlink procedure must
            // therefore receive only row 1, and the cleanup procedure then runs once.
            vm.DeviationRows[0].IsSelected = true;
            vm.DeviationRows[1].IsSelected = true;

            vm.RemoveAbsenceForSelected();

            // The initial load and all later SELECTs are left out, so only the two procedure calls
            // remain.
            var statements = db.Statements.Skip(1).Where(s => !s.Sql.StartsWith("SELECT")).ToList();
            Assert.Equal(2, statements.Count);
            Assert.Contains("usp_DeleteDeviationAbsenceLinks", statements[0].Sql);
            Assert.Equal(1, statements[0].Args["0"]);
            Assert.Contains("usp_CleanupAbsenceRows", statements[1].Sql);
            // The single log entry names the absence row 40 that the lookup returned.
            Assert.Equal("Slettet fravær med rad-ID 40.", Assert.Single(log).Description);
        }

        [Fact]
        public void EditAbsence_ACancelledPeriodPromptMovesNothing()
        {
            var db = new TableDb();
            EditAbsenceMovePeriodPromptArgs asked = null;
            var vm = new EditAbsenceViewModel(db, new DbSource(db)) { FromDate = Day, ToDate = Day.AddDays(6) };
            // The prompt records what it was shown, then picks an activity but cancels. The cancel
            // must win: no rows move and no statement runs.
            vm.MovePeriodPrompt = new DelegatePrompt<EditAbsenceMovePeriodPromptArgs>(args => { asked = args; args.HourActivityRef = 9; args.Cancel = true; });

            vm.MovePeriod();

            // The prompt was given the view model's period end.
            Assert.Equal(Day.AddDays(6), asked.ToDate);
            Assert.Equal(0, vm.RowsMoved);
            Assert.Empty(db.Statements);
        }

        [Fact]
        public void RecurrencePanel_StartsWithTheSelectedOrder_AndNeedsEveryReference()
        {
            // The selection is grouped by order, with order 20 chosen for Day.
            var selection = new Selection(GroupMode.Order);
            selection.SetSelection(new SelectionParameters { GroupRef = 20, Date = Day });
            using (var panel = new RecurrenceFormPanelView(selection, new KeyStrings()) { EmployeeRef = 10, HourActivityRef = 3, Amount = 7.5m })
            {
                // Initialize takes the order from the selection, so with employee, activity and
                // amount set, the panel verifies, and Accept keeps order 20 and the amount.
                panel.Initialize();
                Assert.True(panel.Verify());
                panel.Accept();
                Assert.Equal(20, panel.OrderRef);
                Assert.Equal(7.5m, panel.Amount);
            }

            // Grouped by employee with no employee chosen, the panel lacks its employee reference
            // and must not verify, even though every other value is set.
            using (var panel = new RecurrenceFormPanelView(new Selection(GroupMode.Employee), new KeyStrings()) { OrderRef = 20, HourActivityRef = 3, Amount = 7.5m })
            {
                panel.Initialize();
                Assert.False(panel.Verify());
            }
        }
    }
}
