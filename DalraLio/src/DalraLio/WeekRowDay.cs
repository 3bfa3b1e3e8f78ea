using System;
using System.Text.RegularExpressions;

namespace DalraLio
{
    /// <summary>
    /// Reads day numbers from column names
    /// </summary>
    public static class WeekRowDay
    {

        /// <summary>
        /// Get the day for a given column
        /// </summary>
        /// <param name="columnname">Name of the column</param>
        /// <returns>Day no for given column, -1 if not found </returns>
        public static int GetDayNo(string columnname)
        {
            // Matches the first "Day" followed by digits anywhere in the name, so "Day12Hours"
            // gives 12; the match is case-sensitive.
            Regex extract = new Regex(@"Day(\d+)");
            Match m = extract.Match(columnname);
            try
            {

                // With no match the group value is empty and int.Parse throws FormatException,
                // which becomes -1; digits too large for an int throw OverflowException, which is
                // not caught.
                return int.Parse(m.Groups[1].Value);
            }
            catch (FormatException)
            {
                return -1;
            }
        }

    }
}
