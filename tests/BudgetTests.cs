/*
 * Exercises the budget feature: the budget and template validators, generating periods from a
 * template, and recalculating, saving and adjusting budgets in BudgetService. It also covers the
 * generate and renew view models and MappingCollection's disposal rules. The static constructor
 * calls OfflineEF.Use once before the first test runs. The helper methods wire the services around
 * a MemoryDb, and BudgetService always receives a TemplateService on the same db. BudgetRecords
 * seeds that db directly, and its predictable ids (budgets from 1, periods from 10, adjustments
 * from 1) and its "ann" signatures are what the assertions compare against. The fake login user
 * "bob" marks adjustments written during a test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Fennotor.WorkPlan.Budget;
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.Budget.Validation;
using Fennotor.WorkPlan.Budget.Views;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.Utils.Collections;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class BudgetTests
    {
        static BudgetTests()
        {
            // A static constructor runs before the class is first used, and xUnit creates a new
            // instance for every test, so this runs ahead of all of them.
            OfflineEF.Use();
        }

        /// <summary>
        /// The budget type service reads from a separate FakeDb, not from the given MemoryDb. The
        /// generate tests pass null for db, so they expect template generation to need no database.
        /// </summary>
        private static BudgetTemplateService TemplateService(MemoryDb db) =>
            new BudgetTemplateService(db, new BudgetTypeService(new FakeDb()), new ValidationPipeline<BudgetTemplateModel>(new[] { new BudgetTemplateValidator() }));

        /// <summary>
        /// The login name "bob" is what the save tests expect as the Signature on newly added
        /// adjustments.
        /// </summary>
        private static BudgetService BudgetService(MemoryDb db) =>
            new BudgetService(db, new FakeLogin { UserName = "bob" }, new ValidationPipeline<BudgetModel>(new[] { new BudgetValidator() }), TemplateService(db));

        /// <summary>
        /// Strips the common key prefix so that tests compare short keys such as "no_periods".
        /// Assert.Equal on the array also checks the order in which the validator reports errors.
        /// </summary>
        private static string[] ErrorKeys<T>(IValidator<T> validator, T model) =>
            new ValidationPipeline<T>(new[] { validator }).Validate(model).Errors.Select(e => e.MessageKey.Replace("workplan.budget.validation.", "")).ToArray();

        /// <summary>
        /// Both settings are handed over as strings; every test here uses 0 and 0.
        /// </summary>
        private static EndDateCalculationService EndDates(int lengthYears, int method) =>
            new EndDateCalculationService(new FakeSettings { ["workplan.rule.default_length_years"] = lengthYears.ToString(), ["workplan.rule.default_enddate_calculation_method"] = method.ToString() });

        [Fact]
        public void BudgetValidator_RefusesMissingOrderAndTypeReversedDatesAndNoPeriods()
        {
            // No OrderRef or BudgetType is set, the end is a month before the start, and Details
            // is empty, so all four errors are expected in this order.
            var budget = new BudgetModel { StartDate = new DateTime(2025, 2, 1), EndDate = new DateTime(2025, 1, 1) };

            Assert.Equal(new[] { "order_missing", "budget_type_missing", "end_before_start", "no_periods" }, ErrorKeys(new BudgetValidator(), budget));
        }

        [Fact]
        public void BudgetValidator_RefusesPeriodsOutsideTheBudgetOrOverlapping()
        {
            // Budget runs 1 January to 28 February. The 1-31 March period lies outside it, and the
            // 20 January to 28 February period overlaps the January one, so each error appears
            // once.
            var budget = new BudgetModel { OrderRef = 1, BudgetType = 3, StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 2, 28) };
            budget.Details.Add(new BudgetDetailModel { StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 1, 31) });
            budget.Details.Add(new BudgetDetailModel { StartDate = new DateTime(2025, 3, 1), EndDate = new DateTime(2025, 3, 31) });
            budget.Details.Add(new BudgetDetailModel { StartDate = new DateTime(2025, 1, 20), EndDate = new DateTime(2025, 2, 28) });

            Assert.Equal(new[] { "periods_overlap", "period_outside_budget" }, ErrorKeys(new BudgetValidator(), budget));
        }

        [Fact]
        public void TemplateValidator_RefusesMissingTypeAndWeekdayLineWithoutDays()
        {
            // The template has an order but no type, and the Weekdays line has no day flag set.
            var template = new BudgetTemplateModel { OrderRef = 1 };
            template.Details.Add(new BudgetTemplateDetailModel { DistributionMode = DistributionMode.Weekdays, Amount = 8 });

            Assert.Equal(new[] { "budget_type_missing", "no_weekdays" }, ErrorKeys(new BudgetTemplateValidator(), template));
        }

        /// <summary>
        /// The budget type table is empty here, as the migration makes it.
        /// </summary>
        [Fact]
        public void TemplateView_SavesANewTemplateWhoseTypeTheTableDoesNotName()
        {
            var db = new MemoryDb();
            // The budget type service reads from a FakeDb, so type 4 is unknown to it, yet saving
            // must still work.
            var viewModel = new BudgetTemplateViewModel(TemplateService(db), new BudgetTypeService(new FakeDb()), null, null);
            viewModel.Load(0);
            viewModel.Template.OrderRef = 100;
            viewModel.BudgetTypeId = 4;
            viewModel.Template.Details.Add(new BudgetTemplateDetailModel { Amount = 10 });

            // Passing ErrorText as the message makes a failing save show the validation text in
            // the test output.
            Assert.True(viewModel.Save(), viewModel.ErrorText);
            Assert.Equal(4, db.Templates.Items.Single().BudgetTypeId);
        }

        [Fact]
        public void Generate_CutsMonthsToTheDates_FixedLinesByDaysAndWeekdayLinesByChosenDays()
        {
            // Fixed line: 310 per month by days is 10 a day, so 15-31 January gives 17 × 10 = 170
            // and all of February gives 310. Weekday line: the odd-week Mondays in range are 27
            // January and 10 and 24 February. That gives 170 + 7.5 = 177.5 and 310 + 2 × 7.5 =
            // 325.
            var template = new BudgetTemplateModel { Id = 5, OrderRef = 100, BudgetType = new BudgetTypeModel { Id = 3 }, DistributionKey = DistributionKey.Month };
            template.Details.Add(new BudgetTemplateDetailModel { Amount = 310 });
            // Mondays of odd ISO weeks: 27 January, 10 and 24 February.
            template.Details.Add(new BudgetTemplateDetailModel { DistributionMode = DistributionMode.Weekdays, Amount = 7.5m, Monday = true, WeekdaysIntervalMode = WeekdaysIntervalMode.OddWeekNumbers });

            var budget = TemplateService(null).GenerateBudgetFromTemplate(template, new DateTime(2025, 1, 15), new DateTime(2025, 2, 28));

            Assert.Equal(new[] { new DateTime(2025, 1, 15), new DateTime(2025, 2, 1) }, budget.Details.Select(d => d.StartDate));
            Assert.Equal(new[] { new DateTime(2025, 1, 31), new DateTime(2025, 2, 28) }, budget.Details.Select(d => d.EndDate));
            Assert.Equal(new[] { 177.5m, 325m }, budget.Details.Select(d => d.OriginalAmount));
            // A freshly generated period has no adjustments, so Amount equals OriginalAmount.
            Assert.Equal(new[] { 177.5m, 325m }, budget.Details.Select(d => d.Amount));
        }

        [Fact]
        public void Generate_WeeksRunFromMondayToSunday()
        {
            // 1 January 2025 is a Wednesday, so the first week is cut to Wednesday through Sunday
            // the 5th: 70 × 5/7 = 50. The next week, Monday the 6th to Sunday the 12th, is whole
            // and gets 70.
            var template = new BudgetTemplateModel { BudgetType = new BudgetTypeModel { Id = 3 }, DistributionKey = DistributionKey.Week };
            template.Details.Add(new BudgetTemplateDetailModel { Amount = 70 });

            var budget = TemplateService(null).GenerateBudgetFromTemplate(template, new DateTime(2025, 1, 1), new DateTime(2025, 1, 12));

            Assert.Equal(new[] { new DateTime(2025, 1, 5), new DateTime(2025, 1, 12) }, budget.Details.Select(d => d.EndDate));
            Assert.Equal(new[] { 50m, 70m }, budget.Details.Select(d => d.OriginalAmount));
        }

        [Fact]
        public void Recalculate_TakesTheTemplatesAmountsAndKeepsPeriodsAndAdjustments()
        {
            var db = new MemoryDb();
            db.AddTemplate(5, DistributionKey.Month, 300);
            // Seeds budget 1 with details 10 and 11. Detail 10 has original 100 plus adjustments
            // 200 and -50, so amount 250; detail 11 has 100 and no adjustments.
            db.AddBudget(5, new DateTime(2025, 1, 1), new DateTime(2025, 2, 28), new[] { 100m, 200m, -50m }, new[] { 100m });

            var budget = BudgetService(db).RecalculateBudget(1);

            Assert.Equal(new[] { 10, 11 }, budget.Details.Select(d => d.Id));
            Assert.Equal(new[] { 300m, 300m }, budget.Details.Select(d => d.OriginalAmount));
            // The template's 300 replaces each original amount while the adjustments are kept: 300
            // + 200 - 50 = 450, and 300 for the unadjusted period. The detail ids and the two
            // adjustments survive.
            Assert.Equal(new[] { 450m, 300m }, budget.Details.Select(d => d.Amount));
            Assert.Equal(2, budget.Details[0].Adjustments.Count);
        }

        [Fact]
        public void Recalculate_RefusesATemplateWhosePeriodsNoLongerMatch()
        {
            var db = new MemoryDb();
            db.AddTemplate(5, DistributionKey.Week, 70);
            // A week template against a budget with one month-long period cannot reproduce that
            // period's dates.
            db.AddBudget(5, new DateTime(2025, 1, 1), new DateTime(2025, 2, 28), new[] { 100m }, new[] { 100m });

            // Assert.Throws requires exactly Exception, so a derived exception type would fail
            // this test.
            var error = Assert.Throws<Exception>(() => BudgetService(db).RecalculateBudget(1));
            Assert.Contains("Period dates do not match", error.Message);
        }

        [Fact]
        public void SaveBudget_RecomputesAmountsAndRemovesPeriodsThatAreGone()
        {
            var db = new MemoryDb();
            // Detail 10 is 100 with a +20 adjustment, so amount 120; detail 11 is 100.
            db.AddBudget(5, new DateTime(2025, 1, 1), new DateTime(2025, 2, 28), new[] { 100m, 20m }, new[] { 100m });
            var service = BudgetService(db);
            var budget = service.GetBudget(1);
            budget.Details[0].OriginalAmount = 80;
            // Amount is set to 0 to prove that saving ignores it and recomputes 80 + 20 = 100 from
            // the original amount and the adjustments.
            budget.Details[0].Amount = 0;
            budget.Details.RemoveAt(1);

            service.SaveBudget(budget);

            // Only detail 10 remains, because the removed period is also deleted from the table.
            Assert.Equal(10, db.Details.Items.Single().Id);
            Assert.Equal(100m, db.Details.Items.Single().Amount);
            Assert.Equal(80m, db.Details.Items.Single().OriginalAmount);
        }

        [Fact]
        public void SaveAdjustments_WritesChangedOnes_SignsNewOnes_AndSetsThePeriodAmount()
        {
            var db = new MemoryDb();
            db.AddBudget(5, new DateTime(2025, 1, 1), new DateTime(2025, 2, 28), new[] { 100m, 20m }, new[] { 100m });
            var service = BudgetService(db);
            var budget = service.GetBudget(1);
            budget.Details.AcceptChanges();
            budget.Details[0].Adjustments.AcceptChanges();
            var detail = budget.Details[0];
            // The seeded +20 adjustment becomes +25 and a new -30 one is added, so the period
            // comes to 100 + 25 - 30 = 95.
            detail.Adjustments[0].AmountChange = 25;
            var added = new BudgetDetailAdjustmentModel { AmountChange = -30, Comment = "less" };
            detail.Adjustments.Add(added);
            detail.IsChanged = true;

            service.SaveBudgetAdjustments(budget);

            Assert.Equal(new[] { 25m, -30m }, db.Adjustments.Items.Select(a => a.AmountChange));
            // The edited adjustment keeps its seeded signature "ann"; only the new one is signed
            // with the login name.
            Assert.Equal(new[] { "ann", "bob" }, db.Adjustments.Items.Select(a => a.Signature));
            Assert.Equal(95m, db.Details.Items[0].Amount);
            Assert.Equal(95m, detail.Amount);
            // Id 2 follows the single seeded adjustment, whose id is 1.
            Assert.Equal(2, added.Id);
            Assert.Equal("bob", added.Signature);
            Assert.Equal(MemoryDb.Stamp, added.Created);
        }

        [Fact]
        public void GenerateWizard_StartsAfterTheTemplatesLatestBudgetAndSavesTheValidPreview()
        {
            var db = new MemoryDb();
            db.AddTemplate(5, DistributionKey.Month, 300);
            // A full-year 2025 budget for template 5 with no periods; it serves only as the
            // template's latest budget.
            db.AddBudget(5, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            var viewModel = new GenerateBudgetFromTemplateViewModel(TemplateService(db), BudgetService(db), EndDates(0, 0)) { BudgetTemplateId = 5 };

            viewModel.Refresh();
            viewModel.Generate();
            viewModel.Save();

            // The new budget starts the day after the latest one ends, 1 January 2026, and with a
            // month key its preview holds twelve periods.
            Assert.Equal(new DateTime(2026, 12, 31), viewModel.ToDate);
            Assert.True(viewModel.ValidationResult.IsValid);
            var saved = db.Budgets.Items.Last();
            Assert.Equal(new DateTime(2026, 1, 1), saved.StartDate);
            Assert.Equal(5, saved.OrderBudgetTemplateId);
            Assert.Equal(12, db.Details.Items.Count(d => d.Budget == saved));
        }

        [Fact]
        public void Renew_MakesTheNextBudgetOfEachLatestOne_AndKeepsWhyARowFailed()
        {
            var db = new MemoryDb();
            // Template 5 has budgets for 2024 and 2025. Budget 3 names template 9, which does not
            // exist.
            db.AddTemplate(5, DistributionKey.Year, 1000);
            db.AddBudget(5, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31));
            db.AddBudget(5, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            db.AddBudget(9, new DateTime(2025, 1, 1), new DateTime(2025, 6, 30));
            var viewModel = new RenewBudgetViewModel(BudgetService(db), TemplateService(db), EndDates(0, 0), new KeyStrings());

            viewModel.Refresh();
            viewModel.Rows.ToList().ForEach(r => r.IsSelected = true);
            viewModel.Renew();

            // Only each template's latest budget is offered, so 2024's budget 1 is left out, and
            // the rows come in this order.
            Assert.Equal(new[] { 3, 2 }, viewModel.Rows.Select(r => r.Budget.Id));
            Assert.Equal(RenewalRowStatus.Failed, viewModel.Rows[0].Status);
            Assert.Equal(RenewalRowStatus.Renewed, viewModel.Rows[1].Status);
            // The failed row keeps the message key as its text.
            Assert.Equal("workplan.budget.messages.template_missing", viewModel.Rows[0].Message);
            // The renewal is the fourth budget: a year-key template gives one period of 1000 for
            // 2026.
            var renewed = db.Budgets.Items.Single(b => b.Id == 4);
            Assert.Equal(new DateTime(2026, 1, 1), renewed.StartDate);
            Assert.Equal(new DateTime(2026, 12, 31), renewed.EndDate);
            Assert.Equal(1000m, renewed.Details.Single().Amount);
        }

        private class Item : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises a change notice as if a property had changed, without changing anything.
            /// </summary>
            public void Change() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
        }

        private class Shown : IDisposable
        {
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void MappingCollection_DisposesTheResultsOfRemovedAndReplacedItemsOnly()
        {
            var source = new ObservableCollection<Item> { new Item(), new Item(), new Item() };
            // Creates one Shown per source item; the test keeps the ones for the second and third
            // items.
            var mapping = new MappingCollection<Item, Shown>(source, item => new Shown());
            var removed = mapping[1];
            var replaced = mapping[2];

            // After RemoveAt(1), the old third item sits at index 1, so the assignment that
            // follows replaces it. The "removed" and "replaced" references therefore name two
            // different results.
            source.RemoveAt(1);
            source[1] = new Item();

            Assert.Equal((true, true), (removed.Disposed, replaced.Disposed));
            // Neither the remaining result nor the one made for the replacing item may be
            // disposed.
            Assert.DoesNotContain(mapping, shown => shown.Disposed);
        }

        [Fact]
        public void MappingCollection_AfterDisposeIgnoresChangesOfItemsRemovedFromTheSource()
        {
            var item = new Item();
            var source = new ObservableCollection<Item> { item, new Item() };
            var mapping = new MappingCollection<Item, Shown>(source, i => new Shown());

            mapping.Dispose();
            source.Remove(item);
            item.Change();

            // Still 2: after Dispose, neither the removal nor the removed item's change alters the
            // mapping.
            Assert.Equal(2, mapping.Count);
        }
    }

    /// <summary>
    /// A budget or template as the budget tests start from, put straight into the in-memory tables.
    /// </summary>
    internal static class BudgetRecords
    {
        /// <summary>
        /// Each inner array is one consecutive calendar-month period starting at start. Its first
        /// value is the original amount, the rest are adjustments signed "ann", and Amount is their
        /// sum: { 100, 200, -50 } gives original 100, amount 250. Ids come from table counts, so
        /// the first budget is 1, the first detail 10 and the first adjustment 1. An empty inner
        /// array makes period[0] throw, and with no arrays the budget gets no periods. Period ends
        /// ignore the budget's end date.
        /// </summary>
        public static OrderBudget AddBudget(this MemoryDb db, int templateId, DateTime start, DateTime end, params decimal[][] periods)
        {
            var budget = new OrderBudget { Id = db.Budgets.Items.Count + 1, OrderBudgetTemplateId = templateId, OrderRef = 100, BudgetTypeId = 3, StartDate = start, EndDate = end, Details = new List<OrderBudgetDetail>() };
            db.Budgets.Items.Add(budget);
            foreach (var period in periods)
            {
                var detailStart = start.AddMonths(budget.Details.Count);
                var detail = new OrderBudgetDetail { Id = db.Details.Items.Count + 10, Budget = budget, OrderBudgetId = budget.Id, StartDate = detailStart, EndDate = detailStart.AddMonths(1).AddDays(-1), OriginalAmount = period[0], Amount = period.Sum(), Adjustments = new List<OrderBudgetDetailAdjustment>() };
                budget.Details.Add(detail);
                db.Details.Items.Add(detail);
                foreach (var change in period.Skip(1))
                {
                    var adjustment = new OrderBudgetDetailAdjustment { Id = db.Adjustments.Items.Count + 1, Detail = detail, OrderBudgetDetailId = detail.Id, AmountChange = change, Signature = "ann" };
                    detail.Adjustments.Add(adjustment);
                    db.Adjustments.Items.Add(adjustment);
                }
            }
            return budget;
        }

        public static void AddTemplate(this MemoryDb db, int id, DistributionKey key, decimal fixedAmount)
        {
            // OrderRef 100 and type 3 match what AddBudget uses. The single fixed detail reuses
            // the template's id.
            var template = new OrderBudgetTemplate { Id = id, OrderRef = 100, BudgetTypeId = 3, DistributionKey = (int)key };
            template.Details = new List<OrderBudgetTemplateDetail> { new OrderBudgetTemplateDetail { Id = id, Template = template, DistributionMode = (int)DistributionMode.Fixed, Amount = fixedAmount } };
            db.Templates.Items.Add(template);
        }
    }
}
