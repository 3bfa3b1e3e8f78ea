using System;
using System.Reflection;
using Fennotor.Connections.Uni;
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

        [Fact]
        public void RunnerReadsTheConnectionTheInteropEncodes()
        {
            var runner = new UniReportRunner();
            runner.Run("--connection " + Info().ToArg());

            var read = (UniConnectionInfo)typeof(UniReportRunner).GetField("uniConnectionInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(runner);
            Assert.Equal(new object[] { "localhost", "sa", "p w'\"", 3, 2024, 7, 12 },
                new object[] { read.DataSource, read.UserId, read.Password, read.ClientNo, read.ClientYear, read.UniUserId, read.ModuleId });
        }

        [Fact]
        public void BrowseWithoutInstallationFails()
        {
            var e = Assert.Throws<Exception>(() => new ReportInterop { ConnectionInfo = Info() }.Browse());
            Assert.Contains("installation path", e.Message);
        }
    }
}
