/*
 * Checks GetWeekNumber at year boundaries, where an ISO week belongs to the year that holds its
 * Thursday.
 */
using System;
using Fennotor.WorkPlan.Common.Extensions;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class CoreTests
    {
        [Theory]
        [InlineData("2024-12-30", 1)]
        [InlineData("2021-01-03", 53)]
        public void WeekNumberFollowsIso(string date, int week)
        {
            Assert.Equal(week, DateTime.Parse(date).GetWeekNumber());
        }
    }
}
