/*
 * Checks SimpleRecurrencePattern date generation and end-date calculation, and the RecurrenceForm
 * dialog. The data-driven test limits each pattern to as many occurrences as it has expected
 * dates. The generated list must then match exactly, and CalculateEndDate must land on the last
 * date. The form tests show the form and click OK through its real button. A timer catches and
 * closes any message box the click raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.RecurrenceGUI;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class RecurrenceTests
    {
        /// <summary>
        /// The default start is a Wednesday and the default end lies years later, so in the
        /// data-driven test the occurrence limit, not DateEnd, stops each pattern.
        /// </summary>
        private static SimpleRecurrencePattern Pattern(SimpleRecurrenceFrequency frequency, int interval, string start = "2024-01-03", string end = "2030-12-31")
        {
            return new SimpleRecurrencePattern {
                Frequency = frequency, Interval = interval,
                DateStart = DateTime.Parse(start), DateEnd = DateTime.Parse(end)
            };
        }

        public static IEnumerable<object[]> Patterns()
        {
            // Every third day from the start: the 3rd, 6th and 9th.
            yield return new object[] { Pattern(SimpleRecurrenceFrequency.DailyInterval, 3), "2024-01-03 2024-01-06 2024-01-09" };
            // Workdays skip the weekend, going from Friday the 5th to Monday the 8th.
            yield return new object[] { Pattern(SimpleRecurrenceFrequency.DailyEveryWorkDay, 0), "2024-01-03 2024-01-04 2024-01-05 2024-01-08" };
            // Every other Monday-based week counted from the start's week, so Sunday the 7th is in.
            var weekly = Pattern(SimpleRecurrenceFrequency.Weekly, 2);
            // Monday the 1st precedes the start and is skipped, and the week of the 8th is the off
            // week.
            weekly.WeekDays.AddNumberString("1,3,7");
            yield return new object[] { weekly, "2024-01-03 2024-01-07 2024-01-15 2024-01-17 2024-01-21" };
            var monthDay = Pattern(SimpleRecurrenceFrequency.MonthlyDay, 1);
            monthDay.Day = 31;
            // Months without a 31st, February and April, are skipped rather than moved to their
            // last day.
            yield return new object[] { monthDay, "2024-01-31 2024-03-31 2024-05-31" };
            var monthWeekDay = Pattern(SimpleRecurrenceFrequency.MonthlyWeekDay, 2);
            monthWeekDay.Number = 2;
            monthWeekDay.WeekDay = DayOfWeek.Tuesday;
            // Every other month on its second Tuesday: January, March and May.
            yield return new object[] { monthWeekDay, "2024-01-09 2024-03-12 2024-05-14" };
            var yearDate = Pattern(SimpleRecurrenceFrequency.YearlyDate, 1);
            yearDate.Month = 2;
            yearDate.Day = 29;
            // February 29 exists only in leap years, so the next occurrence comes four years after
            // the first.
            yield return new object[] { yearDate, "2024-02-29 2028-02-29" };
            var yearWeekDay = Pattern(SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth, 1);
            yearWeekDay.Number = 1;
            yearWeekDay.WeekDay = DayOfWeek.Monday;
            yearWeekDay.Month = 9;
            // The first Monday of September in two consecutive years.
            yield return new object[] { yearWeekDay, "2024-09-02 2025-09-01" };
        }

        [Theory]
        [MemberData(nameof(Patterns))]
        public void PatternYieldsItsDatesAndEndsOnTheLast(SimpleRecurrencePattern srp, string expected)
        {
            var dates = expected.Split(' ').Select(DateTime.Parse).ToArray();
            // The limit equals the count of expected dates, so generation must stop exactly on the
            // last one.
            srp.Range = RecurrenceRange.OccurrenceLimit;
            srp.OccurrenceLimit = dates.Length;

            Assert.Equal(dates, srp.GetRecurrencePattern().GenerateOccurrences());
            Assert.Equal(dates.Last(), srp.CalculateEndDate());
        }

        [Fact]
        public void ExplicitDatesAreClippedToThePatternsBounds()
        {
            var rp = new RecurrencePattern { DateStart = DateTime.Parse("2024-01-01"), DateEnd = DateTime.Parse("2024-01-31"),
                Range = RecurrenceRange.OccurrenceLimit, OccurrenceLimit = 2 };
            // Dates before DateStart and after DateEnd are dropped. That leaves one date although
            // the limit is 2, and the end date is that one date.
            rp.Dates.AddRange(new[] { "2023-12-31", "2024-01-10", "2024-03-05" }.Select(DateTime.Parse));

            Assert.Equal(new[] { DateTime.Parse("2024-01-10") }, rp.GenerateOccurrences());
            Assert.Equal(DateTime.Parse("2024-01-10"), rp.CalculateEndDate());
        }

        [Theory]
        [InlineData(5, "2024-03-15")]
        [InlineData(0, "2024-03-31")]
        [InlineData(-1, "2024-03-31")]
        public void EndDateWithTooFewOrNoOccurrencesIsFound(int limit, string expected)
        {
            // Monthly on the 15th from January 1 to March 31 gives three occurrences. A limit of 5
            // cannot be reached, so the end is the last occurrence, March 15. A limit of 0 or
            // below falls back to DateEnd, March 31.
            var srp = Pattern(SimpleRecurrenceFrequency.MonthlyDay, 1, "2024-01-01", "2024-03-31");
            srp.Day = 15;
            srp.Range = RecurrenceRange.OccurrenceLimit;
            srp.OccurrenceLimit = limit;

            Assert.Equal(DateTime.Parse(expected), srp.CalculateEndDate());
        }

        /// <summary>
        /// Shows the form with the pattern, clicks OK and returns the caption of the message box it
        /// showed (null if none), closing the box.
        /// </summary>
        private static string ClickOK(RecurrenceForm form, SimpleRecurrencePattern srp)
        {
            string caption = null;
            form.SetSimpleRecurrencePattern(srp);
            form.Show();
            // DoEvents lets the form finish showing before the open forms are listed.
            Application.DoEvents();
            var before = Application.OpenForms.Cast<Form>().ToList();
            // The Windows Forms timer ticks on the UI thread. The message box's modal loop keeps
            // dispatching those ticks while PerformClick waits, so a tick finds the box as the one
            // form not open before, reads its caption and closes it.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f));
                if (box == null) return;
                timer.Stop();
                caption = box.Text;
                box.Close();
            };
            timer.Start();
            ((Button)form.Controls.Find("btnOK", true)[0]).PerformClick();
            // Stops the timer when no box appeared.
            timer.Stop();
            return caption;
        }

        [Theory]
        [InlineData("Weekly", "2024-01-01", "2024-12-31", "")]
        [InlineData("DailyInterval", "2024-05-10", "2024-05-01", "Ugyldig regel")]
        [InlineData("MonthlyDay", "2024-04-01", "2024-04-30", "Ingen inntreff")]
        public void FormRefusesRule(string frequency, string start, string end, string caption)
        {
            // Weekly with no weekday chosen is refused with a box whose caption is empty. A start
            // after the end gives "Ugyldig regel", and day 31 within April gives "Ingen inntreff".
            // In no case does the form close with OK.
            var srp = Pattern((SimpleRecurrenceFrequency)Enum.Parse(typeof(SimpleRecurrenceFrequency), frequency), 1, start, end);
            srp.Day = 31;
            using (var form = new RecurrenceForm(new KeyStrings()))
            {
                Assert.Equal(caption, ClickOK(form, srp));
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void PatternSetBeforeShowIsReadBackAndAccepted()
        {
            var srp = Pattern(SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth, 2, "2024-01-03", "2026-12-31");
            srp.Number = 2;
            srp.WeekDay = DayOfWeek.Sunday;
            srp.Month = 3;
            using (var form = new RecurrenceForm(new KeyStrings()))
            {
                // A null caption means no box was shown; the form closes with OK and returns every
                // field it was given.
                Assert.Null(ClickOK(form, srp));
                Assert.Equal(DialogResult.OK, form.DialogResult);
                var back = form.GetSimpleRecurrencePattern();
                Assert.Equal(new object[] { srp.Frequency, 2, 2, DayOfWeek.Sunday, 3, srp.DateStart, srp.DateEnd },
                    new object[] { back.Frequency, back.Interval, back.Number, back.WeekDay, back.Month, back.DateStart, back.DateEnd });
            }
        }

        [Theory]
        [InlineData("Weekly", "DailyInterval")]
        [InlineData("Weekly", "DailyEveryWorkDay")]
        [InlineData("MonthlyWeekDay", "MonthlyDay")]
        public void PatternLoadedAfterAnotherKeepsItsFrequency(string first, string second)
        {
            using (var form = new RecurrenceForm(new KeyStrings()))
            {
                form.Show();
                foreach (var frequency in new[] { first, second })
                {
                    // Every pattern carries a weekday, a day and a number, so the fields of both
                    // frequencies are filled.
                    var srp = Pattern((SimpleRecurrenceFrequency)Enum.Parse(typeof(SimpleRecurrenceFrequency), frequency), 2);
                    srp.WeekDays.Add(DayOfWeek.Friday);
                    srp.Day = srp.Number = 1;
                    form.SetSimpleRecurrencePattern(srp);
                }
                // The frequency read back is that of the pattern loaded last.
                Assert.Equal(second, form.GetSimpleRecurrencePattern().Frequency.ToString());
            }
        }
    }
}
