/*
 * Builds a readable English sentence describing a SimpleRecurrencePattern by filling a text
 * template with tokens taken from the pattern. All tokens are registered on one Replacer first.
 * The template is then chosen, either from the caller's dictionary or from built-in defaults.
 * ReplaceString makes the substitutions last, so the same token set serves every frequency.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Recurrence;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Extensions
{
    public static class SimpleRecurrencePatternExtensions
    {
        #region Methods

        /// <summary>
        /// templates may be null or may cover only some frequencies; any frequency it lacks falls
        /// back to the built-in wording.
        /// </summary>
        public static string GetRecurrenceDescription(this SimpleRecurrencePattern pattern, IDictionary<SimpleRecurrenceFrequency, string> templates = null)
        {
            // Every token is computed even if the chosen template doesn't use it, so every call
            // needs a Month from 0 to 12.
            var replacer = new Replacer();
            replacer.Expressions.Add(new ReplaceText("%INTERVAL%", Convert.ToString(pattern.Interval)));
            replacer.Expressions.Add(new ReplaceText("%DAY%",      Convert.ToString(pattern.Day)));
            // Month 0 is read as December, and the fixed year and day only make the date valid.
            // For example, Month 3 gives "March" under an English current culture.
            replacer.Expressions.Add(new ReplaceText("%MONTH%",    string.Format("{0:MMMM}", new DateTime(1993, pattern.Month == 0 ? 12 : pattern.Month, 24))));
            // Lower-cased with the current culture so the names read mid-sentence, as in "The 2.
            // monday of every 1 month".
            replacer.Expressions.Add(new ReplaceText("%WEEKDAY%",  pattern.WeekDay.GetName().ToLower()));
            replacer.Expressions.Add(new ReplaceText("%WEEKDAYS%", pattern.WeekDays.GetTextString().ToLower()));
            replacer.Expressions.Add(new ReplaceText("%NUMBER%",   Convert.ToString(pattern.Number)));
            // Day 0 falls back to 24. The day and the month name are written as "dd MMMM" writes
            // them, without a DateTime, so a day the month lacks (29 February, 31 April) is
            // described as given.
            replacer.Expressions.Add(new ReplaceText("%DATEOFYEAR%",    string.Format("{0:00} {1}", pattern.Day == 0 ? 24 : pattern.Day, DateTimeFormatInfo.CurrentInfo.MonthGenitiveNames[(pattern.Month == 0 ? 12 : pattern.Month) - 1])));

            var template = "";
            // ContainsKey is checked first so a dictionary without this frequency falls back
            // instead of throwing KeyNotFoundException.
            if (templates != null && templates.ContainsKey(pattern.Frequency))
            {
                template = templates[pattern.Frequency];
            }
            else
            {
                switch (pattern.Frequency)
                {
                    case SimpleRecurrenceFrequency.DailyInterval: 
                        template = "Every %INTERVAL% days";
                        break;

                    case SimpleRecurrenceFrequency.DailyEveryWorkDay:
                        template = "Every workday";
                        break;

                    case SimpleRecurrenceFrequency.Weekly:
                        template = "Every %INTERVAL% week on %WEEKDAYS%";
                        break;

                    case SimpleRecurrenceFrequency.MonthlyDay:
                        template = "The %DAY%. day of every %INTERVAL% month";
                        break;

                    case SimpleRecurrenceFrequency.MonthlyWeekDay:
                        template = "The %NUMBER%. %WEEKDAY% of every %INTERVAL% month";
                        break;

                    case SimpleRecurrenceFrequency.YearlyDate:
                        // Example: Day 5, Month 3, Interval 1 under an English culture gives "The
                        // 05 March of every 1 years".
                        template = "The %DATEOFYEAR% of every %INTERVAL% years";
                        break;

                    case SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth:
                        template = "The %NUMBER%. %WEEKDAY% of %MONTH% every %INTERVAL% years";
                        break;

                    // Any frequency not listed above, including values outside the enum's named
                    // members, is described as "Never".
                    default: 
                        template = "Never";
                        break;
                }
            }

            // Tokens the template does not contain are ignored, so a custom template may use any
            // subset of them.
            return replacer.ReplaceString(template);
        }

        #endregion
    }
}
