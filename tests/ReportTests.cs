using System;
using UniReportInterop;
using UniReportRunnerLib;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class ReportTests
    {
        private static ConnectionInfo Info()
        {
            return new ConnectionInfo { DataSource = "localhost", UserId = "sa", Password = "p w'\"", ClientNo = 3, ClientYear = 2024, UniUserId = 7, ModuleId = 12 };
        }

        /// <summary>
        /// The runner program's command line: the connection read, it goes on to browse, which stops
        /// here where the ERP's report object is created (no COM).
        /// </summary>
        [Fact]
        public void RunnerReadsTheConnectionTheInteropWritesAndGoesOnToBrowse()
        {
            var e = Record.Exception(() => new UniReportRunner().Run("--connection " + Info().ToArg() + " --browse"));

            Assert.Contains("UniReportRunner.Browse", e.StackTrace);
        }

        [Fact]
        public void BrowseWithoutInstallationFails()
        {
            var e = Assert.Throws<Exception>(() => new ReportInterop { ConnectionInfo = Info() }.Browse());
            Assert.Contains("installation path", e.Message);
        }
    }
}
