/*
 * A sorted set of weekdays that can be written out as comma-separated enum names, display names or
 * day numbers, and filled from a number string. Its own enumerator puts Monday first and Sunday
 * last. The string writers and Copy get that order because foreach binds to the DaySet enumerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fennotor.WorkPlan.Recurrence.Utils;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Recurrence.Collections
{
    public class DaySet : SortedSet<DayOfWeek>
    {
        public string GetEnumTextString()
        {
            string s = "";

            foreach (DayOfWeek d in this)
            {
                if (s.Length > 0) s += ",";
                s += d.ToString();
            }

            return s;
        }
        public string GetTextString()
        {
            string s = "";

            foreach (DayOfWeek d in this)
            {
                if (s.Length > 0) s += ",";
                s += d.GetName();
            }

            return s;
        }
        public string GetNumberString()
        {
            string s = "";

            foreach (DayOfWeek d in this)
            {
                if (s.Length > 0) s += ",";
                s += d.ToNumber().ToString();
            }

            return s;
        }
        /// <summary>
        /// An empty string adds nothing. Each piece goes through Convert.ToInt32, so a blank or
        /// non-numeric piece throws, and 7 becomes Sunday. Days already in the set are ignored.
        /// </summary>
        public void AddNumberString(string numberstring, char separator = ',')
        {
            if (numberstring.Length < 1) return;

            string[] num = numberstring.Split(separator);

            foreach (string n in num) this.Add(DayOfWeekU.FromNumber(Convert.ToInt32(n)));
        }

        /// <summary>
        /// Sunday sorts as 7, so Sunday plus Monday enumerates as Monday, Sunday. The cast to
        /// IEnumerable makes LINQ use the base SortedSet enumerator instead of calling this method
        /// again.
        /// </summary>
        public new IEnumerator<DayOfWeek> GetEnumerator()
        {
            //make sure that the enum is ordered with Monday first
            return (from d in (IEnumerable<DayOfWeek>)this orderby d == DayOfWeek.Sunday ? 7 : (int)d select d).GetEnumerator();
        }

        /// <summary>
        /// Builds a separate set so the copy can change without affecting this one.
        /// SimpleRecurrencePattern.Clone relies on this.
        /// </summary>
        public DaySet Copy()
        {
            DaySet copy = new DaySet();
            foreach (DayOfWeek x in this)
                copy.Add(x);
            return copy;
        }
    }
}
