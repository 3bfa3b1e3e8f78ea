using System;
using System.IO;
using Fennotor.WorkPlan.Configuration;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void DefaultsApplyWithoutFiles()
        {
            var config = new JsonWorkPlanConfigProvider().GetWorkPlanConfig();
            Assert.Equal(LogLevel.Info, config.Verbosity);
        }
    }
}
