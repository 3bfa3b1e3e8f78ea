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
        [Fact]
        public void WeekRow_DayColumnEditsItsDay_AndTotalsFollow()
        {
            var row = new WeekViewRow { MonthFactor = 4m, HoursPerMonth = 160m };
            new[] { row }.AcceptChanges();
            var changed = new List<string>();
            row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            row.Day2 = 7.5m;
            row.Days[4].Amount = 2.5m;

            Assert.Equal(7.5m, row.Days[2].Amount);
            Assert.Equal(2.5m, row.Day4);
            Assert.Equal(10m, row.PerWeek);
            Assert.Equal(40m, row.PerMonth);
            Assert.Equal(0.25m, row.PercentPosition);
            Assert.Contains("Day2", changed);
            Assert.Contains("PerWeek", changed);
            Assert.Equal(new[] { row.Days[2], row.Days[4] }, row.Days.GetChanges());
            Assert.Equal(new[] { row }, new[] { row, new WeekViewRow() }.GetChanges());
        }

        [Fact]
        public void WeekRow_AcceptingTheRowAcceptsItsDays_AndAnUnchangedValueChangesNothing()
        {
            var row = new WeekViewRow { Type = (int)Data.WorkPlanRegType.Rule };
            row.Days[1].Amount = 3m;
            new[] { row }.AcceptChanges();

            row.Type = (int)Data.WorkPlanRegType.Rule;
            row.Day1 = 3m;

            Assert.False(row.IsChanged);
            Assert.Empty(row.Days.GetChanges());
        }

        [Fact]
        public void CheckBudget_PassesEverythingWhenBudgetsAreOff()
        {
            var db = new WorkPlanDB(null, null, null, null, new FakeSettings { { "workplan.budget.enabled", "0" } }, null);

            var result = db.CheckBudget(new[] { new WorkPlanRow { Amount = 1000m } });

            Assert.True(result.IsValid);
            Assert.Equal("", result.Description);
        }

        [Fact]
        public void DefaultValues_AskTheDatabaseOnlyWhenTheSettingIsOn_AndGiveTheCallersType()
        {
            var fakeDb = new FakeDb { Answer = (sql, args) => 250.0 };
            var settings = new FakeSettings();
            var provider = new DefaultValueProvider(fakeDb, settings);
            var fields = new { InvoiceHourActivityRef = 8 }.ToFieldDictionary();

            Assert.Null(provider.SuggestValue("InvoicePrice", fields));
            Assert.Empty(fakeDb.Statements);

            settings["workplan.invoice_transactions.suggest_invoiceprice_from_houractivity_article"] = "1";
            Assert.Equal(250m, provider.SuggestValue("InvoicePrice", fields));
            Assert.Equal(new object[] { 8 }, fakeDb.Statements.Single().Args);
            Assert.Null(provider.SuggestValue("InvoicePrice", new { InvoiceHourActivityRef = 0 }.ToFieldDictionary()));
            Assert.Null(provider.SuggestValue("Description", fields));
        }
    }
}
