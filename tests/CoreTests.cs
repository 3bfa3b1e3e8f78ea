using System;
using System.Collections.Generic;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Common.Utils;
using Fennotor.WorkPlan.Logging.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class CoreTests
    {
        private class Sink : ILogEventSink
        {
            public List<LogEvent> Events = new List<LogEvent>();
            public void Emit(LogEvent logEvent) { lock (Events) Events.Add(logEvent); }
        }

        [Theory]
        [InlineData("True", true)]
        [InlineData("2", true)]
        [InlineData("0", false)]
        [InlineData("yes", false)]
        public void GetBoolReadsWordsAndNumbers(string stored, bool expected)
        {
            Assert.Equal(expected, new FakeSettings { { "workplan.enabled", stored } }.GetBool("workplan.enabled"));
        }

        [Theory]
        [InlineData("2024-12-30", 1)]
        [InlineData("2021-01-03", 53)]
        public void WeekNumberFollowsIso(string date, int week)
        {
            Assert.Equal(week, DateTime.Parse(date).GetWeekNumber());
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
            // Tests running beside this one may log to the same logger meanwhile.
            lock (sink.Events)
                Assert.Equal("Loaded \"plan\"", Assert.Single(sink.Events, e => e.MessageTemplate.Text == "Loaded {Name}").RenderMessage());
        }
    }
}
