using System.Linq;
using System.Windows.Forms;
using CTimWorkPlanLib;
using Fennotor.Connections.USInterop;
using Fennotor.WorkPlan.Startup;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    /// <summary>
    /// Runs alone: its timer closes every open form.
    /// </summary>
    [CollectionDefinition("Message boxes", DisableParallelization = true)]
    public class MessageBoxCollection
    {
    }

    /// <summary>
    /// The ERP host's start of the main window (CTimWorkPlanLib), as far as it runs without WPF and SQL Server.
    /// </summary>
    [Collection("Message boxes")]
    public class StartupTests
    {
        private static string HostArgument()
        {
            return new WorkPlanStartupInfo
            {
                Connection = { DataSource = "localhost", UserId = "planner", Password = "secret", ClientNo = 12, ClientYear = 2024, UniUserId = 5, ModuleId = 4 }
            }.ToArg();
        }

        [Fact]
        public void Setup_BuildsTheSessionFromTheHostArgument()
        {
            var workPlan = new CTimWorkPlan();
            var arg = HostArgument();

            Assert.DoesNotContain("secret", arg);
            Assert.True(workPlan.Setup(arg));

            var us = Assert.IsType<US>(workPlan.us);
            Assert.Equal(("localhost", "planner", "secret", 12, 2024, 5, 4),
                (us.DataSource, us.UserId, us.Password, us.ClientNo, us.ClientYear, us.UniUserId, us.ModuleId));
        }

        [Fact]
        public void Setup_RefusesAnEmptyArgument()
        {
            var workPlan = new CTimWorkPlan();

            Assert.False(workPlan.Setup(""));
            Assert.Null(workPlan.us);
        }

        /// <summary>
        /// Without WPF the start fails before any window: the host gets 666 after one message box,
        /// which the timer closes.
        /// </summary>
        [Fact]
        public void Launch_ReturnsTheErrorCodeAfterTheMessage()
        {
            var workPlan = new CTimWorkPlan();
            workPlan.Setup(HostArgument());
            var messages = 0;
            var timer = new Timer { Interval = 500 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    messages++;
                    form.Close();
                }
            };
            timer.Start();

            var code = workPlan.Launch();
            timer.Dispose();

            Assert.Equal(666, code);
            Assert.Equal(1, messages);
        }
    }
}
