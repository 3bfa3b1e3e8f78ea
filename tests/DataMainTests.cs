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
