/*
 * Holds the fields of a simple daily, weekly, monthly or yearly recurrence and expands them into a
 * RecurrencePattern built from nested rule objects. GetRecurrencePattern copies the range
 * settings, then, depending on Frequency, adds an interval rule whose IntersectRules narrow it to
 * particular days. Which of Interval, Day, Month, Number, WeekDay and WeekDays matter depends on
 * Frequency. CalculateEndDate builds a fresh pattern on each call.
 */
using System;

using Fennotor.WorkPlan.Recurrence.Collections;
using Fennotor.WorkPlan.Recurrence.Interfaces;
using Fennotor.WorkPlan.Recurrence.Rules;

namespace Fennotor.WorkPlan.Recurrence
{
    /// <summary>
    /// Values are grouped in hundreds by period. None, or any value the switch does not handle,
    /// produces a pattern with no rules.
    /// </summary>
    public enum SimpleRecurrenceFrequency
    {
        None = 0,
        DailyInterval = 100,
        DailyEveryWorkDay = 101,
        Weekly = 200,
        MonthlyDay = 300,
        MonthlyWeekDay = 301,
        YearlyDate = 400,
        YearlyWeekDayNoOfMonth = 401
    }
    public class SimpleRecurrencePattern : ISimpleRecurrencePattern
    {
        public RecurrenceRange Range;
        public DateTime DateStart;
        public DateTime DateEnd = DateTime.MaxValue;
        /// <summary>
        /// -1 means no limit, the same as RecurrencePattern's default.
        /// </summary>
        public int OccurrenceLimit = -1;

        public SimpleRecurrenceFrequency Frequency;

        public int Interval;
        public int Day;
        public int Month;
        public int Number;
        public DaySet WeekDays = new DaySet();
        public DayOfWeek WeekDay = DayOfWeek.Monday;

        public RecurrencePattern GetRecurrencePattern()
        {
            RecurrencePattern rp = new RecurrencePattern();
            rp.Range = Range;
            rp.DateStart = DateStart;
            rp.DateEnd = DateEnd;
            rp.OccurrenceLimit = OccurrenceLimit;

            switch(Frequency)
            {
                case SimpleRecurrenceFrequency.DailyInterval:
                    rp.Rules.Add(new RRDayInterval(Interval));
                    break;
                case SimpleRecurrenceFrequency.DailyEveryWorkDay:
                    // DayOfWeek values 1 to 5 are Monday to Friday, one rule each. The rule
                    // collection unions them.
                    for (int i = 1; i <= 5; i++)
                        rp.Rules.Add(new RRWeekDay((DayOfWeek)i));
                    break;
                case SimpleRecurrenceFrequency.Weekly:
                    RRWeekInterval rriw = new RRWeekInterval(Interval);
                    rp.Rules.Add(rriw);
                    // RRNever makes IntersectRules non-empty, so an empty WeekDays yields no dates
                    // instead of every day of the matching weeks.
                    rriw.IntersectRules.Add(new RRNever());
                    foreach (DayOfWeek dow in this.WeekDays)
                        rriw.IntersectRules.Add(new RRWeekDay(dow));
                    break;
                case SimpleRecurrenceFrequency.MonthlyDay:
                    RRMonthInterval rrmm = new RRMonthInterval(Interval);
                    rp.Rules.Add(rrmm);
                    rrmm.IntersectRules.Add(new RRMonthDay(Day));
                    break;
                case SimpleRecurrenceFrequency.MonthlyWeekDay:
                    RRMonthInterval rrmmw = new RRMonthInterval(Interval);
                    rp.Rules.Add(rrmmw);
                    // Month interval narrowed to the Nth WeekDay. For example, Interval 2, Number
                    // 1 and Monday gives the first Monday of every other month, counted from the
                    // start month.
                    rrmmw.IntersectRules.Add(new RRMonthWeekdayOccurrenceNumber(Number, WeekDay));
                    break;
                case SimpleRecurrenceFrequency.YearlyDate:
                    RRYearInterval rryy = new RRYearInterval(Interval);
                    rp.Rules.Add(rryy);
                    RRMonth rrm = new RRMonth(Month);
                    rryy.IntersectRules.Add(rrm);
                    // Day is nested under the month rule, so the year interval is narrowed to
                    // Month and then to Day. For example, Month 2 and Day 29 only hit leap years.
                    rrm.IntersectRules.Add(new RRMonthDay(Day));
                    break;
                case SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth:
                    RRYearInterval rryyw = new RRYearInterval(Interval);
                    rp.Rules.Add(rryyw);
                   
                    RRMonthWeekdayOccurrenceNumber rrmmw2 = new RRMonthWeekdayOccurrenceNumber(Number, WeekDay);
                    rryyw.IntersectRules.Add(rrmmw2);
                    // Here the month filter sits under the weekday-occurrence rule. That rule
                    // computes its dates from the pattern start and intersects them with the
                    // candidates before the month filter applies.
                    rrmmw2.IntersectRules.Add(new RRMonth(Month));
                    break;
            }
            return rp;
        }

        public DateTime CalculateEndDate()
        {
            return GetRecurrencePattern().CalculateEndDate();
        }
        public object Clone()
        {
            SimpleRecurrencePattern copy = MemberwiseClone() as SimpleRecurrencePattern;
            // MemberwiseClone shares reference fields, so WeekDays is replaced with its own copy
            // to keep weekday changes on the clone separate.
            copy.WeekDays = WeekDays.Copy();
            return copy;
        }
    }
}
