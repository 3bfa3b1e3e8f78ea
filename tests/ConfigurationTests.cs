using System;
using System.IO;
using Fennotor.WorkPlan.Configuration;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class ConfigurationTests
    {
        // Under Mono the per-user folder follows XDG_CONFIG_HOME; the provider reads its paths
        // once, so the variable is set before the provider is first used.
        private static readonly string UserConfigHome = Path.Combine(Path.GetTempPath(), "workplan-config-tests");

        static ConfigurationTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", UserConfigHome);
        }

        [Fact]
        public void UserFileOverridesOnlyTheValuesItSets()
        {
            var file = Path.Combine(UserConfigHome, "Fennotor", "WorkPlanV2", "config.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{ \"verbosity\": \"Debug\", \"enableJsonLog\": true }");
            try
            {
                var config = new JsonWorkPlanConfigProvider().GetWorkPlanConfig();
                Assert.Equal(LogLevel.Debug, config.Verbosity);
                Assert.True(config.EnableJsonLog);
                Assert.True(config.EnableLog);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
