using System.Text.RegularExpressions;

namespace Fennotor.WorkPlan.Common.Utils
{
    public static class DayColumnUtils
    {
        private static readonly Regex DayColumnRegex = new Regex(@"^Day([0-6])$");

        /// <summary>
        /// The week grid names its day columns Day0 (Monday) to Day6 (Sunday).
        /// </summary>
        public static bool GetDayIndex(string fieldName, out int dayIndex)
        {
            var match = DayColumnRegex.Match(fieldName ?? string.Empty);
            dayIndex = match.Success ? match.Groups[1].Value[0] - '0' : -1;
            return match.Success;
        }
    }
}
