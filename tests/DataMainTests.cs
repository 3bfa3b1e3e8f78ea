/*
 * Tests WorkPlanDB and DefaultValueProvider against fakes: settings come from FakeSettings, SQL
 * answers from FakeDb, and rows and rules sit in MemoryDb lists that the tests inspect after each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.DefaultValues;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class DataMainTests
    {
        static DataMainTests()
        {
            // Runs before any test here builds a context, so EF never asks a server for its
            // version.
            OfflineEF.Use();
        }

        [Fact]
        public void CheckBudget_PassesEverythingWhenBudgetsAreOff()
        {
            // Only the settings argument is given and the others are null, so with budgets
            // switched off the check has to finish on the setting alone.
            var db = new WorkPlanDB(null, null, null, null, new FakeSettings { { "workplan.budget.enabled", "0" } }, null);

            var result = db.CheckBudget(new[] { new WorkPlanRow { Amount = 1000m } });

            Assert.True(result.IsValid);
            Assert.Equal("", result.Description);
        }

        [Fact]
        public void DefaultValues_AskTheDatabaseOnlyWhenTheSettingIsOn_AndGiveTheCallersType()
        {
            // Every statement answers 250.0 as a double; the provider is expected to return it as
            // the decimal 250m.
            var fakeDb = new FakeDb { Answer = (sql, args) => 250.0 };
            var settings = new FakeSettings();
            var provider = new DefaultValueProvider(fakeDb, settings);
            var fields = new { InvoiceHourActivityRef = 8 }.ToFieldDictionary();

            // The suggestion setting is absent at first, so null comes back and no SQL runs.
            Assert.Null(provider.SuggestValue("InvoicePrice", fields));
            Assert.Empty(fakeDb.Statements);

            settings["workplan.invoice_transactions.suggest_invoiceprice_from_houractivity_article"] = "1";
            Assert.Equal(250m, provider.SuggestValue("InvoicePrice", fields));
            Assert.Equal(new object[] { 8 }, fakeDb.Statements.Single().Args);
            // A ref of 0 gives null, and so does any field other than InvoicePrice.
            Assert.Null(provider.SuggestValue("InvoicePrice", new { InvoiceHourActivityRef = 0 }.ToFieldDictionary()));
            Assert.Null(provider.SuggestValue("Description", fields));
        }

        [Fact]
        public void GetRows_WithoutAFilterGivesEveryRowOfThePeriod()
        {
            var db = new MemoryDb();
            db.Rows.Items.AddRange(new[] { new WorkPlanRow { Id = 1, Date = new DateTime(2024, 5, 6) }, new WorkPlanRow { Id = 2, Date = new DateTime(2024, 5, 13) } });
            var workPlanDb = db.CreateWorkPlanDb();
            workPlanDb.Open();

            // The period starts at noon, yet the row at midnight of that day is expected, so the
            // start counts by whole day; the row a week later falls after the end.
            Assert.Equal(new[] { 1 }, workPlanDb.GetRows(new DateTime(2024, 5, 6, 12, 0, 0), new DateTime(2024, 5, 12)).Select(row => row.Id));
        }

        [Fact]
        public void GenerateRuleRows_AddsARowOnEachDateOfThePatternThatHasNoLinkYet()
        {
            var db = new MemoryDb();
            var plan = db.Plans.Items.Single();
            plan.StartDate = new DateTime(2024, 5, 6);
            plan.EndDate = new DateTime(2024, 5, 19);
            var from = new DateTime(1900, 1, 1, 8, 0, 0);
            var to = new DateTime(1900, 1, 1, 15, 30, 0);
            // With days 1 and 3 and interval 1 over a two-week plan that starts on a Monday, the
            // expected new dates are that week's Wednesday and the next week's Monday and
            // Wednesday; the first Monday already has a link, so it is skipped.
            var rule = new WorkPlanRule { Id = 5, WorkPlanRef = 1, WorkPlan = plan, Type = 200, Interval = 1, WeekDays = "1,3", Amount = 7.5m, FromTime = from, ToTime = to };
            rule.RuleLinks = new List<WorkPlanRuleLink> { new WorkPlanRuleLink { Rule = rule, Date = plan.StartDate } };
            db.Rules.Items.Add(rule);
            var workPlanDb = db.CreateWorkPlanDb();
            workPlanDb.Open();

            workPlanDb.GenerateRuleRows(1);

            // Only the new links land in the RuleLinks set, because the existing link exists only
            // on the rule's own list.
            Assert.Equal(new[] { 8, 13, 15 }, db.RuleLinks.Items.Select(link => link.Date.Day));
            Assert.All(db.RuleLinks.Items, link =>
                Assert.Equal((link.Date, 7.5m, from, to, plan), (link.Row.Date, link.Row.Amount, link.Row.FromTime, link.Row.ToTime, link.Row.WorkPlan)));
        }
    }
}
