/*
 * Mutable arguments exchanged with a prompt for moving an absence, holding an hour activity
 * reference, a date range and a cancel flag.
 */
using System;
using System.Windows.Forms;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
    public class EditAbsenceMovePeriodPromptArgs
    {
        public int HourActivityRef { get; set; }
        public DateTime FromDate { get; set; }
		public DateTime ToDate { get; set; }
        public bool Cancel { get; set; }

        public EditAbsenceMovePeriodPromptArgs()
        {
        }
    }
}
