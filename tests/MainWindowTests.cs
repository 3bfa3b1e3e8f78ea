/*
 * Exercises the shared Selection and the search, week-grid, row-details and main view models that
 * read it. Each test builds a Selection on group 10 and a fixed Wednesday. It hands that to a view
 * model together with a recording search service, a recording row source or a MemoryDb. It then
 * changes the selection or edits rows, and checks the recorded calls, the stored rows or the
 * prompts shown. The recurrence description test switches the thread to the invariant culture and
 * restores it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.UserInterfaces.Main;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Prompts;
using Fennotor.WorkPlan.UserInterfaces.Main.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Services;
using Fennotor.WorkPlan.UserInterfaces.Main.Services.Search;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xunit;
using WorkPlanEntity = Fennotor.WorkPlan.Data.EFModels.WorkPlan.WorkPlan;

namespace Fennotor.WorkPlan.Tests
{
    public class MainWindowTests
    {
        static MainWindowTests()
        {
            OfflineEF.Use();
        }

        /// <summary>
        /// Hands out the criteria of a real SearchService built for the given selection. It keeps
        /// the criteria each Search receives in Searched and answers every search with one fixed
        /// result.
        /// </summary>
        private class RecordingSearchService : ISearchService
        {
            private readonly SearchService criteriaSource;
            public List<SearchCriteria> Searched;

            public RecordingSearchService(ISelection selection)
            {
                // Only the selection and the KeyStrings are given; the criteria tests below show
                // GetAvailableCriteria works with just these.
                criteriaSource = new SearchService(null, null, null, selection, null, null, null, null, new KeyStrings());
            }

            public IEnumerable<SearchCriteria> GetAvailableCriteria() { return criteriaSource.GetAvailableCriteria(); }

            public IEnumerable<SearchResult> Search(IEnumerable<SearchCriteria> searchCriteria)
            {
                Searched = searchCriteria.ToList();
                return new[] { new SearchResult { Id = 7100123, Description = "Cleaning" } };
            }
        }

        /// <summary>
        /// Records the date the week grid asks for and compiles its predicate so a test can run it
        /// on plan entities. It returns one row with 4 in Days[2].
        /// </summary>
        private class RecordingWeekSource : IWeekViewRowSource
        {
            public DateTime Date;
            public Func<WorkPlanEntity, bool> Filter;

            public IEnumerable<WeekViewRow> GetWeekViewRows(DateTime currentDate, Expression<Func<WorkPlanEntity, bool>> predicate)
            {
                Date = currentDate;
                Filter = predicate.Compile();
                var row = new WeekViewRow { WorkPlanRef = 1, Description = "Cleaning" };
                row.Days[2].Amount = 4m;
                // The row is marked unchanged after its amount is set, so a freshly refreshed grid
                // reports no changes.
                row.IsChanged = false;
                return new[] { row };
            }
        }

        /// <summary>
        /// Returns whatever rows a test puts in Rows and ignores the date and predicate.
        /// </summary>
        private class DetailSource : IDetailViewRowSource
        {
            public DetailViewRow[] Rows;

            public IEnumerable<DetailViewRow> GetDetailViewRows(DateTime currentDate, Expression<Func<WorkPlanEntity, bool>> predicate) => Rows;
        }

        /// <summary>
        /// In a week counted from Monday this day falls at index 2, which is why the tests edit
        /// Days[2].
        /// </summary>
        private static readonly DateTime Wednesday = new DateTime(2024, 5, 8);

        /// <summary>
        /// Builds an employee-mode grid over a MemoryDb, used both as its data and through
        /// db.Settings. Refresh fills WeekViewRows with the recording source's single row.
        /// </summary>
        private static WorkPlanViewModel WeekGrid(MemoryDb db)
        {
            var viewModel = new WorkPlanViewModel(NewSelection(GroupMode.Employee), new RecordingWeekSource(), db, null, db.Settings, null, new KeyStrings(), null, null, new IDetailTabViewModel[0]);
            viewModel.Refresh();
            return viewModel;
        }

        /// <summary>
        /// SetSelection runs before any handler is attached, so tests see only the changes they
        /// make themselves.
        /// </summary>
        private static Selection NewSelection(GroupMode groupMode)
        {
            var selection = new Selection(groupMode);
            selection.SetSelection(new SelectionParameters { GroupRef = 10, Date = Wednesday });
            return selection;
        }

        [Fact]
        public void SelectionChangeIsAnnouncedBeforeAndAfterWithAFrozenCopy()
        {
            var selection = NewSelection(GroupMode.Order);
            var events = new List<string>();
            // Both handlers also read the active selection, showing at which event it switches.
            selection.SelectionChanging += (s, e) => events.Add($"changing {e.OldSelection.GroupRef}->{e.NewSelection.GroupRef} active {selection.ActiveSelection.GroupRef}");
            selection.SelectionChanged += (s, e) => events.Add($"changed {e.OldSelection.GroupRef}->{e.NewSelection.GroupRef} active {selection.ActiveSelection.GroupRef}");

            var parameters = new SelectionParameters { GroupRef = 20, Date = Wednesday };
            selection.SetSelection(parameters);
            // Changing the parameters object afterwards must not reach the active selection, which
            // stays at 20.
            parameters.GroupRef = 30;

            // Changing fires while group 10 is still active; Changed fires after 20 took over.
            Assert.Equal(new[] { "changing 10->20 active 10", "changed 10->20 active 20" }, events);
            Assert.Equal(20, selection.ActiveSelection.GroupRef);
        }

        [Fact]
        public void CancelledSelectionChangeKeepsTheActiveSelection()
        {
            var selection = NewSelection(GroupMode.Order);
            var changed = false;
            // Cancels only a move to a later date, which the one-week step below is.
            selection.SelectionChanging += (s, e) => e.Cancel = e.NewSelection.Date > e.OldSelection.Date;
            selection.SelectionChanged += (s, e) => changed = true;

            selection.SetSelection(new SelectionParameters { GroupRef = 10, Date = Wednesday.AddDays(7) });

            // Changed is never raised and the active date stays on Wednesday.
            Assert.False(changed);
            Assert.Equal(Wednesday, selection.ActiveSelection.Date);
        }

        [Fact]
        public void SearchCriteriaDependOnTheGroupMode()
        {
            var orderCriteria = new SearchService(null, null, null, NewSelection(GroupMode.Order), null, null, null, null, new KeyStrings()).GetAvailableCriteria().ToList();
            var employeeCriteria = new SearchService(null, null, null, NewSelection(GroupMode.Employee), null, null, null, null, new KeyStrings()).GetAvailableCriteria().ToList();

            // Descriptions equal their text keys. OrderClosed starts with the text "0", and every
            // criterion starts with Contains.
            Assert.Equal("workplan.search.criteria.order.ordercomment", orderCriteria.Single(c => c.Name == "OrderComment").Description);
            Assert.Equal("0", orderCriteria.Single(c => c.Name == "OrderClosed").SearchText);
            Assert.All(orderCriteria, c => Assert.Equal(ComparisonMethod.Contains, c.ComparisonMethod));
            // Employee mode offers exactly these four criteria, in this order.
            Assert.Equal(new[] { "ID", "Name", "Dim2", "EmpStatus" }, employeeCriteria.Select(c => c.Name));
            // Assert.Throws requires exactly Exception, not a subclass, when the group mode is
            // None.
            Assert.Throws<Exception>(() => new SearchService(null, null, null, NewSelection(GroupMode.None), null, null, null, null, new KeyStrings()));
        }

        [Fact]
        public void LoadedSearchRunsWithTheSavedTextsOnFreshCriteria()
        {
            var selection = NewSelection(GroupMode.Order);
            var service = new RecordingSearchService(selection);
            var settings = new FakeUserSettings();
            var viewModel = new SearchViewModel(service, selection, settings);

            viewModel.Criteria.Single(c => c.Name == "OrderComment").SearchText = "clean";
            viewModel.Criteria.Single(c => c.Name == "OrderClosed").ComparisonMethod = ComparisonMethod.Equal;
            // One text and one comparison method are changed before saving; Clear then empties the
            // texts.
            viewModel.SaveSearch("Cleaning");
            viewModel.Clear();
            Assert.Equal("", viewModel.Criteria.Single(c => c.Name == "OrderComment").SearchText);

            // Saved under the window's group mode; an employee window does not see it.
            Assert.Empty(new SearchViewModel(new RecordingSearchService(NewSelection(GroupMode.Employee)), NewSelection(GroupMode.Employee), settings).SavedSearches);

            // Loading applies the saved texts and methods to criteria fetched anew and runs the
            // search at once. Criteria with no saved edit, such as ID, therefore still carry their
            // descriptions.
            viewModel.LoadSearch("Cleaning");

            Assert.Equal("clean", service.Searched.Single(c => c.Name == "OrderComment").SearchText);
            Assert.Equal(ComparisonMethod.Equal, service.Searched.Single(c => c.Name == "OrderClosed").ComparisonMethod);
            Assert.Equal("workplan.search.criteria.order.id", service.Searched.Single(c => c.Name == "ID").Description);
            // Results hold the recording service's fixed answer.
            Assert.Equal(7100123, viewModel.Results.Single().Id);

            viewModel.DeleteSearch("Cleaning");
            // LoadSavedSearches rereads the list, which no longer has the deleted entry.
            viewModel.LoadSavedSearches();
            Assert.Empty(viewModel.SavedSearches);
        }

        [Fact]
        public void ActivatingAResultSelectsItOnTheSameDate()
        {
            var selection = NewSelection(GroupMode.Employee);
            var viewModel = new SearchViewModel(new RecordingSearchService(selection), selection, new FakeUserSettings());

            // Activating a result makes its Id the group and keeps the selected date.
            viewModel.ActivateResult(new SearchResult { Id = 4711 });

            Assert.Equal(4711, selection.ActiveSelection.GroupRef);
            Assert.Equal(Wednesday, selection.ActiveSelection.Date);
        }

        [Fact]
        public void WeekGridHoldsTheGroupsPlansOfTheSelectedWeekAndCountsEditsAsChanges()
        {
            var source = new RecordingWeekSource();
            var viewModel = new WorkPlanViewModel(NewSelection(GroupMode.Employee), source, null, null, null, null, new KeyStrings(), null, null, new IDetailTabViewModel[0]);

            // With no database the grid still refreshes from the row source.
            viewModel.Refresh();

            Assert.Equal(Wednesday, source.Date);
            // WeekDates run from the Monday before the selected Wednesday to the following Sunday.
            Assert.Equal(new DateTime(2024, 5, 6), viewModel.WeekDates[0]);
            Assert.Equal(new DateTime(2024, 5, 12), viewModel.WeekDates[6]);
            // In employee mode the predicate matches plans whose EmployeeRef equals group 10 and
            // ignores OrderRef.
            Assert.True(source.Filter(new WorkPlanEntity { EmployeeRef = 10 }));
            Assert.False(source.Filter(new WorkPlanEntity { EmployeeRef = 11, OrderRef = 10 }));
            Assert.False(viewModel.HasChanges());

            var row = viewModel.WeekViewRows.Single();
            // Days[2] and Day2 are the same cell, so the change made here is undone through Day2
            // below.
            row.Days[2].Amount = 7.5m;
            Assert.True(viewModel.HasChanges());
            // An edit taken back is no change.
            row.Day2 = 4m;
            Assert.False(viewModel.HasChanges());
        }

        [Fact]
        public void SavingADayTwiceWritesOneRow()
        {
            var db = new MemoryDb();
            var viewModel = WeekGrid(db);
            var day = viewModel.WeekViewRows.Single().Days[2];

            day.Amount = 7.5m;
            // The first save inserts a row and stores its id in the day's RowId. The second save
            // updates that row instead of adding another.
            viewModel.Save();
            day.Amount = 8m;
            viewModel.Save();

            var row = db.Rows.Items.Single();
            Assert.Equal((Wednesday, 8m, row.Id), (row.Date, row.Amount, day.RowId));
        }

        [Fact]
        public void RefusedSaveKeepsTheEditsAndStopsTheDelete()
        {
            // With budgeting switched on in settings and an activity carrying a budget type, the
            // save triggered below shows BudgetNotValidPrompt once.
            var db = new MemoryDb { Settings = { { "workplan.budget.enabled", "1" } }, Activities = { Items = { new HourActivity { BudgetType = 3 } } } };
            var viewModel = WeekGrid(db);
            var shown = 0;
            viewModel.ConfirmDeleteWorkPlanPrompt = new DelegatePrompt<ConfirmDeleteWorkPlanPromptArgs>(args => args.ConfirmDeletion = true);
            viewModel.UnsavedChangesPrompt = new DelegatePrompt<UnsavedChangesPromptArgs>(args => args.Response = UnsavedChangesResponse.Save);
            viewModel.BudgetNotValidPrompt = new DelegatePrompt<BudgetNotValidPromptArgs>(args => shown++);
            var row = viewModel.WeekViewRows.Single();
            row.Days[2].Amount = 7.5m;

            // Deleting a plan with unsaved edits asks UnsavedChangesPrompt, answered Save. That
            // save is refused, so the edit stays and no delete statement reaches db.Commands.
            viewModel.DeleteWorkPlanCommand.Execute(row);

            Assert.Equal(1, shown);
            Assert.True(viewModel.HasChanges());
            Assert.Empty(db.Commands.Statements);
        }

        [Fact]
        public void RowDetailsSaveAddsChangesAndDeletesTheToEmployeeLines()
        {
            var db = new MemoryDb();
            var plan = db.Plans.Items.Single();
            plan.Type = 1;
            var additionPlan = new WorkPlanEntity { Id = 2, EmployeeRef = 20 };
            db.Plans.Items.Add(additionPlan);
            // Row 1 on the first plan is the detail row; its two to-employee lines point at row 2,
            // on a plan for employee 20, and at row 3.
            db.Rows.Items.AddRange(new[]
            {
                new WorkPlanRow { Id = 1, WorkPlanRef = 1, WorkPlan = plan, Status = 1, Date = Wednesday, Amount = 2m },
                new WorkPlanRow { Id = 2, WorkPlanRef = 2, WorkPlan = additionPlan, Amount = 3m },
                new WorkPlanRow { Id = 3, WorkPlanRef = 3 },
            });
            var kept = new ToEmployeeViewRow { RowId = 2, EmployeeRef = 20, Amount = 3m };
            var source = new DetailSource { Rows = new[] { new DetailViewRow { RowId = 1, ToEmployees = new ObservableCollection<ToEmployeeViewRow> { kept, new ToEmployeeViewRow { RowId = 3, EmployeeRef = 30, Amount = 1m } } } } };
            var viewModel = new RowDetailsViewModel(NewSelection(GroupMode.Employee), source, db, new ActionLog(), new KeyStrings());
            viewModel.Refresh();

            var added = new ToEmployeeViewRow { EmployeeRef = 40, Amount = 1.5m, IsNew = true };
            var lines = viewModel.Rows.Single().ToEmployees;
            // Drops the line for row 3, adds a new line for employee 40 and moves the kept line to
            // employee 25 with 2.5.
            lines.RemoveAt(1);
            lines.Add(added);
            kept.EmployeeRef = 25;
            kept.Amount = 2.5m;
            viewModel.Save();

            var addition = db.Rows.Items.Single(row => row.Id == added.RowId);
            // The new line gets a row on a plan for employee 40, dated like the detail row. Its
            // RowId is filled and IsNew cleared.
            Assert.Equal((40, 1.5m, Wednesday, false), (addition.WorkPlan.EmployeeRef, addition.Amount, addition.Date, added.IsNew));
            // The kept line's employee change lands on the plan its row belongs to, and its amount
            // lands on row 2.
            Assert.Equal((25, 2.5m), (additionPlan.EmployeeRef, db.Rows.Items[1].Amount));
            // The dropped line is deleted through usp_DeleteAdditionRow with its row id, 3.
            Assert.Equal(new object[] { 3 }, db.Commands.Statements.Single(statement => statement.Sql.Contains("usp_DeleteAdditionRow")).Args);
            Assert.False(viewModel.HasChanges());
        }

        [Fact]
        public void CancelledSelectionChangeLeavesTheHeaderOnTheSelectionInForce()
        {
            var selection = new Selection(GroupMode.None);
            selection.SetSelection(new SelectionParameters { GroupRef = 10, Date = new DateTime(2024, 3, 6) });
            var viewModel = new MainViewModel(null, null, new FakeDb(), null, new FakeLogin(), new FakeSettings(), null, null, selection, new UserNotifier(), null, new KeyStrings());
            // As the main window does when its unsaved-changes prompt is answered Cancel.
            selection.SelectionChanging += (s, e) => e.Cancel = true;

            // Both setters go through the selection. After each refused change the view model
            // reads back group 10 and the original date.
            viewModel.SelectedDate = new DateTime(2025, 3, 5);
            viewModel.GroupRef = 20;

            Assert.Equal((10, new DateTime(2024, 3, 6)), (viewModel.GroupRef, viewModel.SelectedDate));
        }

        [Fact]
        public void RecurrenceDescriptionFollowsTheFrequency()
        {
            // Under the invariant culture the month and weekday names in the descriptions are
            // fixed. The finally block restores the thread's culture even when an assertion fails.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var weekly = new SimpleRecurrencePattern { Frequency = SimpleRecurrenceFrequency.Weekly, Interval = 2 };
                // Days 1 and 5 come out as monday,friday.
                weekly.WeekDays.AddNumberString("1,5");
                var yearly = new SimpleRecurrencePattern { Frequency = SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth, Interval = 1, Number = 3, WeekDay = DayOfWeek.Tuesday, Month = 2 };

                Assert.Equal("Every 3 days", new SimpleRecurrencePattern { Frequency = SimpleRecurrenceFrequency.DailyInterval, Interval = 3 }.GetRecurrenceDescription());
                Assert.Equal("Every workday", new SimpleRecurrencePattern { Frequency = SimpleRecurrenceFrequency.DailyEveryWorkDay }.GetRecurrenceDescription());
                Assert.Equal("Every 2 week on monday,friday", weekly.GetRecurrenceDescription());
                Assert.Equal("The 15. day of every 1 month", new SimpleRecurrencePattern { Frequency = SimpleRecurrenceFrequency.MonthlyDay, Interval = 1, Day = 15 }.GetRecurrenceDescription());
                // Month 2 is written as February, and Number 3 as the ordinal "3.".
                Assert.Equal("The 3. tuesday of February every 1 years", yearly.GetRecurrenceDescription());
                // A pattern with nothing set is described as Never.
                Assert.Equal("Never", new SimpleRecurrencePattern().GetRecurrenceDescription());
                // A template supplied for the frequency replaces the built-in text, with
                // %INTERVAL% filled by the interval, 2.
                Assert.Equal("Hver 2. uke", weekly.GetRecurrenceDescription(new Dictionary<SimpleRecurrenceFrequency, string> { { SimpleRecurrenceFrequency.Weekly, "Hver %INTERVAL%. uke" } }));
                // A day the month lacks is described, not refused, whether the template uses it or not.
                Assert.Equal("The 29 February of every 4 years", new SimpleRecurrencePattern { Frequency = SimpleRecurrenceFrequency.YearlyDate, Interval = 4, Month = 2, Day = 29 }.GetRecurrenceDescription());
                Assert.Equal("The 31. day of every 1 month", new SimpleRecurrencePattern { Frequency = SimpleRecurrenceFrequency.MonthlyDay, Interval = 1, Month = 4, Day = 31 }.GetRecurrenceDescription());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
