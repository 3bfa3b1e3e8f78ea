using System.Collections.Generic;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Common.Utils;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.Startup;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class CoreTests
    {
        private class Settings : ISettingsRepository
        {
            public Dictionary<string, string> Values = new Dictionary<string, string>();
            public string Get(string name) { string value; return Values.TryGetValue(name, out value) ? value : null; }
            public void Set(string name, string value) { Values[name] = value; }
        }

        private class Sink : ILogEventSink
        {
            public List<LogEvent> Events = new List<LogEvent>();
            public void Emit(LogEvent logEvent) { Events.Add(logEvent); }
        }

        [Fact]
        public void StartupArgumentRoundTrips()
        {
            var info = new WorkPlanStartupInfo { GroupMode = GroupMode.Employee };
            info.Connection.DataSource = "localhost";
            info.Connection.Password = "secret";
            info.Connection.ClientNo = 12;

            var arg = info.ToArg();
            var back = WorkPlanStartupInfo.FromArg(arg);

            Assert.DoesNotContain("secret", arg);
            Assert.Equal(GroupMode.Employee, back.GroupMode);
            Assert.Equal("localhost", back.Connection.DataSource);
            Assert.Equal("secret", back.Connection.Password);
            Assert.Equal(12, back.Connection.ClientNo);
        }

        [Theory]
        [InlineData("True", true)]
        [InlineData("false", false)]
        [InlineData("2", true)]
        [InlineData("0", false)]
        [InlineData("yes", false)]
        [InlineData(null, false)]
        public void GetBoolReadsWordsAndNumbers(string stored, bool expected)
        {
            var settings = new Settings();
            if (stored != null)
                settings.Set("workplan.enabled", stored);
            Assert.Equal(expected, settings.GetBool("workplan.enabled"));
        }

        [Fact]
        public void GetIntGivesZeroForMissingOrUnreadableValue()
        {
            var settings = new Settings();
            settings.Set("a", "12");
            settings.Set("b", "x");
            Assert.Equal(12, settings.GetInt("a"));
            Assert.Equal(0, settings.GetInt("b"));
            Assert.Equal(0, settings.GetInt("c"));
        }

        [Fact]
        public void DayColumnsAreDay0ToDay6()
        {
            int index;
            Assert.True(DayColumnUtils.GetDayIndex("Day6", out index));
            Assert.Equal(6, index);
            Assert.False(DayColumnUtils.GetDayIndex("Day7", out index));
            Assert.False(DayColumnUtils.GetDayIndex("Description", out index));
        }

        [Fact]
        public void LoggerMadeBeforeSetupWritesToLaterLogger()
        {
            var log = LogProvider.For<CoreTests>();
            var sink = new Sink();
            var previous = Log.Logger;
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(sink).CreateLogger();
            try
            {
                log.DebugFormat("Loaded {Name}", "plan");
            }
            finally
            {
                Log.Logger = previous;
            }
            Assert.Equal("Loaded \"plan\"", Assert.Single(sink.Events).RenderMessage());
        }
    }
}
