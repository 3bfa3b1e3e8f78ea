/*
 * Tests that a user config file in the run's home folder overrides configuration defaults and sets
 * the level at which the Serilog and log4net setups write. Each test writes the file before the
 * code under test reads it and deletes it afterwards. Each test then finds its log file by a name
 * prefix of its own under UserHome.Folder.
 */
using System;
using System.IO;
using Fennotor.WorkPlan.Configuration;
using Fennotor.WorkPlan.Logging.Log4Net;
using Fennotor.WorkPlan.Logging.Serilog;
using log4net;
using Serilog;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Writes the user's config file, where the config provider looks for it, and gives its path.
        /// </summary>
        private static string WriteUserConfig(string json)
        {
            var file = Path.Combine(UserHome.Folder, "Fennotor", "WorkPlanV2", "config.json");
            // Creates the Fennotor/WorkPlanV2 folders when the run's home folder does not have
            // them yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json);
            return file;
        }

        [Fact]
        public void UserFileOverridesOnlyTheValuesItSets()
        {
            var file = WriteUserConfig("{ \"verbosity\": \"Debug\", \"enableJsonLog\": true }");
            try
            {
                var config = new JsonWorkPlanConfigProvider().GetWorkPlanConfig();
                Assert.Equal(LogLevel.Debug, config.Verbosity);
                Assert.True(config.EnableJsonLog);
                // EnableLog is not in the file, so true here comes from the value the provider
                // uses when the file leaves it out.
                Assert.True(config.EnableLog);
            }
            finally
            {
                // The file is deleted even when an assertion fails, so a later test never reads
                // this verbosity.
                File.Delete(file);
            }
        }

        [Fact]
        public void Serilog_WritesDebugLinesWhenVerbosityIsDebug()
        {
            var file = WriteUserConfig("{ \"verbosity\": \"Debug\" }");
            // SerilogLogging reads the config once per domain; a domain of its own starts it afresh.
            var domain = AppDomain.CreateDomain("SerilogTest", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The delegate has to cross into the other domain, so it points at a static method
                // that captures no state.
                domain.DoCallBack(WriteSerilogDebugLine);
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(file);
            }

            // Exactly one file with the SerilogTest prefix must exist anywhere under the home
            // folder.
            var log = Assert.Single(Directory.GetFiles(UserHome.Folder, "SerilogTest_*.log", SearchOption.AllDirectories));
            Assert.Contains("A debug line", File.ReadAllText(log));
        }

        private static void WriteSerilogDebugLine()
        {
            SerilogLogging.Initialize("SerilogTest");
            Log.Debug("A debug line");
            // Flushes the file before the domain is unloaded; lines not yet flushed would be lost.
            Log.CloseAndFlush();
        }

        [Fact]
        public void Log4Net_FileTakesWarningsButNotInfoWhenVerbosityIsWarning()
        {
            var file = WriteUserConfig("{ \"verbosity\": \"Warning\" }");
            try
            {
                Log4NetLogging.Initialize("Log4NetTest");
                var logger = LogManager.GetLogger(typeof(ConfigurationTests));
                logger.Warn("A warning line");
                logger.Info("An info line");
                // Shutdown flushes and closes the appenders, so the file is complete before it is
                // read.
                LogManager.Shutdown();
            }
            finally
            {
                File.Delete(file);
            }

            var log = File.ReadAllText(Assert.Single(Directory.GetFiles(UserHome.Folder, "Log4NetTest_*.log", SearchOption.AllDirectories)));
            Assert.Contains("A warning line", log);
            // Info is below the Warning threshold set in the file, so only the warning reaches the
            // log.
            Assert.DoesNotContain("An info line", log);
        }
    }
}
